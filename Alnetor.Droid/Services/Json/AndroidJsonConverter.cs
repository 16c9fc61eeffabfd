using System;
using Alnetor.Core.Services.Json;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;

namespace Alnetor.Droid.Services.Json
{
    /// <summary>
    /// The app's JSON converter over Newtonsoft.Json; it also tells JSON errors (bad or unexpected
    /// JSON) from other exceptions.
    /// </summary>
    public class AndroidJsonConverter : IMvxJsonConverter, IJsonExceptionEvaluator
    {
        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise);
        }

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText);
        }

        public object DeserializeObject(Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type);
        }

        public bool IsJsonSerializationException(Exception exception)
        {
            return exception is JsonException;
        }
    }
}
