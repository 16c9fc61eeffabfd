// Stand-in for MvvmCross 5: value converters (IMvxValueConverter, MvxValueConverter<TFrom,TTo>) and a
// registry that finds converters by name ("XxxValueConverter" is known as "Xxx").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value == null ? default(TFrom) : (TFrom)value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => ConvertBack(value == null ? default(TTo) : (TTo)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        /// <summary>Not overridden: the binding does not write back through this converter.</summary>
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }

    public static class MvxValueConverterRegistry
    {
        private static readonly Dictionary<string, IMvxValueConverter> Converters = new Dictionary<string, IMvxValueConverter>();

        /// <summary>Adds every concrete converter of the assembly with a parameterless constructor.</summary>
        public static void Fill(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t)
                && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                var name = type.Name;
                foreach (var suffix in new[] { "ValueConverter", "Converter" })
                    if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
                    {
                        name = name.Substring(0, name.Length - suffix.Length);
                        break;
                    }
                Add(name, (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        public static void Add(string name, IMvxValueConverter converter)
        {
            lock (Converters) Converters[name] = converter;
        }

        public static IMvxValueConverter Find(string name)
        {
            // Asking for a name that was never added throws KeyNotFoundException in this stub,
            // whereas the MvvmCross registry traces the miss and returns null.
            lock (Converters)
                return Converters.TryGetValue(name, out var converter)
                    ? converter
                    : throw new KeyNotFoundException("No value converter named " + name);
        }
    }
}

namespace MvvmCross.Platform.Platform
{
    /// <summary>The platform registers its implementation (or the Json plugin's).</summary>
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);
        T DeserializeObject<T>(string inputText);
        object DeserializeObject(Type type, string inputText);
    }

    /// <summary>Run by the platform's setup for every such type of the app's assemblies.</summary>
    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public static class MvxBootstrapRunner
    {
        public static void Run(Assembly assembly)
        {
            var actions = assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t)
                && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            // An action that throws here stops the loop and the exception reaches the caller,
            // whereas MvvmCross's runner catches it, traces a warning and goes on to the next
            // type.
            foreach (var type in actions)
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
        }
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public class MvxPluginBootstrapAction<TPluginLoader> : MvvmCross.Platform.Platform.IMvxBootstrapAction
        where TPluginLoader : IMvxPluginLoader, new()
    {
        public virtual void Run() => new TPluginLoader().EnsureLoaded();
    }
}
