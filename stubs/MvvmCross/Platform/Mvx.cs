// Stand-in for MvvmCross 5: the static IoC container `Mvx` (registrations, constructor injection,
// lazy singletons) and its trace output, with MvxTraceLevel and MvxException.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<Type, Func<object>> Resolvers = new Dictionary<Type, Func<object>>();

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public static object Resolve(Type type)
        {
            Func<object> resolver;
            lock (Sync)
                if (!Resolvers.TryGetValue(type, out resolver))
                    throw new MvxException("Failed to resolve type {0}", type.FullName);
            return resolver();
        }

        public static bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public static bool CanResolve(Type type)
        {
            lock (Sync) return Resolvers.ContainsKey(type);
        }

        /// <summary>A new instance of TType, built by constructor injection, on each resolve.</summary>
        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterType(typeof(TInterface), typeof(TType));

        public static void RegisterType(Type interfaceType, Type type) => Register(interfaceType, () => IocConstruct(type));

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Register(typeof(TInterface), () => instance);

        /// <summary>The factory runs on the first call; its result is shared afterwards.</summary>
        internal static Func<object> Lazy(Func<object> factory)
        {
            object instance = null;
            var gate = new object();
            return () =>
            {
                lock (gate) return instance ?? (instance = factory());
            };
        }

        internal static void Register(Type type, Func<object> resolver)
        {
            lock (Sync) Resolvers[type] = resolver;
        }

        /// <summary>Forgets every registration, so a fresh app can be set up in the same process.</summary>
        public static void ClearAll()
        {
            lock (Sync) Resolvers.Clear();
        }

        /// <summary>
        /// Builds the type through the public constructor with the most parameters that can all be resolved.
        /// </summary>
        public static object IocConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (ctor == null)
                throw new MvxException("Failed to construct {0}: no public constructor with resolvable parameters", type.FullName);
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public static void Trace(string message, params object[] args) => Trace(MvxTraceLevel.Diagnostic, message, args);

        public static void Warning(string message, params object[] args) => Trace(MvxTraceLevel.Warning, message, args);

        public static void Error(string message, params object[] args) => Trace(MvxTraceLevel.Error, message, args);

        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            var text = level + ": " + (args == null || args.Length == 0 ? message : string.Format(message, args));
            if (level == MvxTraceLevel.Diagnostic)
                Debug.WriteLine(text);
            else
                Console.Error.WriteLine(text);
        }

        /// <summary>Only builds the exception (it writes nothing); the caller may throw it.</summary>
        public static Exception Exception(Exception inner, string message, params object[] args)
            => new MvxException(inner, message, args);
    }
}

namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }
}

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message, params object[] args)
            : base(args == null || args.Length == 0 ? message : string.Format(message, args))
        {
        }

        public MvxException(Exception inner, string message, params object[] args)
            : base(args == null || args.Length == 0 ? message : string.Format(message, args), inner)
        {
        }
    }
}
