// Stand-in for MvvmCross 5: the registration-by-convention helpers (CreatableTypes().EndingWith(..)
// .AsInterfaces().RegisterAsLazySingleton()) and the property injector type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform.IoC
{
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>
        /// One shared instance per implementation type, built on first resolve of any of its interfaces.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var type = pair.ImplementationType;
                var lazy = Mvx.Lazy(() => Mvx.IocConstruct(type));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.Register(serviceType, lazy);
            }
        }
    }

    /// <summary>Named by the platform's linker hints only.</summary>
    public class MvxPropertyInjector
    {
    }
}
