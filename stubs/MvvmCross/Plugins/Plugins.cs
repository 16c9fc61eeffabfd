// Stand-in for MvvmCross 5: the Json plugin (IMvxJsonConverter over Newtonsoft.Json) and the Color
// plugin's loader (the app uses no colour member, so loading it registers nothing).
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;
using Newtonsoft.Json;

namespace MvvmCross.Plugins.Json
{
    public class MvxJsonConverter : IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);

        public object DeserializeObject(Type type, string inputText) => JsonConvert.DeserializeObject(inputText, type);
    }

    public class PluginLoader : IMvxPluginLoader
    {
        /// <summary>Keeps a converter the platform registered already.</summary>
        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxJsonConverter>())
                Mvx.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
        }
    }
}

namespace MvvmCross.Plugins.Color
{
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
        }
    }
}
