// Stand-in for Android: the Java base types (Java.Lang.Object with the int and string conversions,
// Runnable, Locale), Android.Runtime, the framework ids (android.R.id.home) and permission names.
using System;

namespace Java.Lang
{
    /// <summary>The base of every Android type; it also boxes a plain int or string (a view's Tag).</summary>
    public class Object
    {
        private readonly object _value;

        public Object()
        {
        }

        /// <summary>
        /// Handle and ownership are ignored here, unlike Xamarin.Android, where this constructor
        /// binds the object to that Java instance.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        private Object(object value)
        {
            _value = value;
        }

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new Object(value);
        public static explicit operator int(Object value) => (int)value._value;

        public override string ToString() => _value?.ToString() ?? base.ToString();
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public void Run() => _action();
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        /// <summary>
        /// The language is dropped here, unlike Java's Locale, which keeps it.
        /// </summary>
        public Locale(string language)
        {
        }

        public static Locale Default { get; set; } = new Locale("en");
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef,
        TransferGlobalRef
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}
