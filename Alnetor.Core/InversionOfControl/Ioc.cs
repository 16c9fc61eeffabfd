/*
 * Static service lookup that logs each request. It resolves through Resolver when one is set and
 * otherwise through the MvvmCross Mvx container.
 */
using System;

using Alnetor.Core.Services.Logging;

namespace Alnetor.Core.InversionOfControl
{
    public static class Ioc
    {
        private static readonly ILoggingService Logger =
    new LoggingService ();

        public static TService Resolve<TService>()
            where TService : class
        {
            Logger.Debug ("Resolve type [" + typeof(TService) + "]");

            TService resolved;

            // Without a Resolver, failures from Mvx are logged and then rethrown.
            if (Resolver == null) {
                try {
                    resolved = MvvmCross.Platform.Mvx.Resolve<TService> ();
                } catch (Exception exception) {
                    Logger.Exception (exception);
                    throw exception;
                }
            } else {
                return Resolver.Resolve<TService> ();
            }

            return resolved;
        }

        /// <summary>
        /// Once set, it handles every later Resolve call in place of Mvx.
        /// </summary>
        public static IIocWrapper Resolver { get; set; }
    }
}
