/*
 * Provides JSON handling for the app. A service forwards serialization, deserialization and
 * exception checks to the MvvmCross JSON converter. Read-only Json.NET converters turn null or
 * unparsable values into defaults and log the failure instead of throwing. A contract resolver
 * keeps only writable properties.
 */
using MvvmCross.Platform;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Logging;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RENNOTIA.Mobile.HttpLib.Helpers;
using SQLite.Net.Attributes;
using System.Linq;
using System.Globalization;

namespace Alnetor.Core.Services.Json
{
    /// <summary>
    /// Each member resolves the MvvmCross converter anew on every call, so that converter must be
    /// registered before any member is used.
    /// </summary>
    public class CoreJsonService : ICoreJsonService, IJsonConverter, IJsonExceptionEvaluator
    {
        public TType Deserialize<TType>(string json) where TType : class, new()
        {
            return Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>().DeserializeObject<TType>(json);
        }

        public string Serialize(object obj)
        {
            return Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>().SerializeObject(obj);
        }

        public bool IsJsonSerializationException(Exception exception)
        {
            // The check is handed on only if the registered converter also implements
            // IJsonExceptionEvaluator; otherwise the call throws.
            var jsonEvaluator = Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>() as IJsonExceptionEvaluator;
            if (jsonEvaluator != null)
            {
                return jsonEvaluator.IsJsonSerializationException(exception);
            }
            throw new Exception("Could not get instance of IJsonExceptionEvaluator");
        }
    }

    internal class IdOnServerAttribute : IgnoreAttribute { }

    public class NullDateTimeConverter : JsonConverter
    {
        /// <summary>
        /// Resolved once for the type from the IoC container, so a logging service must be
        /// registered before the converter is first used.
        /// </summary>
        private static readonly ILoggingService Logger = Ioc.Resolve<ILoggingService>();
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        /// <summary>
        /// A null token becomes DateTime.MinValue. Any other value is turned to text and parsed
        /// with the current culture, and a failed parse is logged and also gives DateTime.MinValue.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return new DateTime();
            }
            try
            {
                var dateTimeValue = DateTime.Parse(reader.Value.ToString());
                return dateTimeValue;
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
            }
            return new DateTime();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
            //not used
        }
    }

    public class NullToZeroConverter : JsonConverter
    {
        private static readonly ILoggingService Logger = Ioc.Resolve<ILoggingService>();
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the plain types match, so nullable int, decimal or bool properties keep
            // Json.NET's normal handling.
            return objectType == typeof(int) || objectType == typeof(decimal) || objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return ReturnDefault(objectType);
            }
            // Numbers use the invariant culture, so the string "12.5" gives 12.5m on any device. A
            // bool is read as a number: JSON true or 1 gives true, while 0 or 2 give false.
            try
            {
                if (objectType == typeof(int))
                {
                    return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
                }
                if (objectType == typeof(decimal))
                {
                    return Convert.ToDecimal(reader.Value, CultureInfo.InvariantCulture);
                }
                //bool
                return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture) == 1;
            }
            catch (Exception exception)
            {
                // A failure such as the text "abc" for an int, or "true" as a string for a bool,
                // is logged and replaced by the type's default.
                Logger.Exception(exception);
            }
            return ReturnDefault(objectType);
        }

        /// <summary>
        /// Boxes 0, 0m or false; any type other than int or decimal falls through to false.
        /// </summary>
        private object ReturnDefault(Type objectType)
        {
            if (objectType == typeof(int))
            {
                return 0;
            }
            if (objectType == typeof(decimal))
            {
                return default(decimal);
            }
            return default(bool);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
            //not used
        }
    }

    public class NullableDecimalConverter
    {
    }

    /// <summary>
    /// Drops properties with no usable setter. Json.NET uses the same contract when writing, so
    /// read-only properties are also left out of the output.
    /// </summary>
    public class WritablePropertiesOnlyResolver : DefaultContractResolver
    {
        protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);

            // only deserialize properties that are writable
            return properties.Where(p => p.Writable).ToList();
        }
    }
}
