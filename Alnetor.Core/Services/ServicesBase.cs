/*
 * Base for service classes. It gives each service a database service that is resolved on first use
 * and then cached, lookups of the logger and JSON converter on every access, and a resolver that
 * is created on first use and stored back on Ioc so later reads share it.
 */
using System.Collections.Generic;
using System.Linq;
using RENNOTIA.Mobile.DatabaseLib.Logging;
using Alnetor.Core.Database;
using MvvmCross.Platform;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Database.Models;
using Alnetor.Core.InversionOfControl;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.Helpers;

namespace Alnetor.Core.Services
{
    public abstract class ServicesBase : IServicesBase
   {
        private IDatabaseService _dbService;
        public IDatabaseService DatabaseService
        {
            get { return _dbService ?? (_dbService = Ioc.Resolve<IDatabaseService>()); }
        }

        protected List<TInterface> GetInterfaceList<TInterface, TClass>(List<TClass> listOfClass) where TClass : TInterface
        {
            // Null or empty input gives null, not an empty list; otherwise each item is cast to
            // TInterface.
            if (listOfClass == null || listOfClass.Count == 0)
            {
                return null;
            }

            return listOfClass.Select(@class => (TInterface)@class).ToList();
        }

        protected ILoggingService Logger
        {
            get { return Resolver.Resolve<ILoggingService>(); }
        }

        protected IJsonConverter JsonConverter
        {
            get { return Ioc.Resolve<IJsonConverter>(); }
        }

        public virtual IIocWrapper Resolver
        {
            get
            {
                // A resolver that was already assigned is kept; otherwise one IocWrapper is
                // created and reused by later calls.
                Ioc.Resolver = Ioc.Resolver ?? new IocWrapper();
                return Ioc.Resolver;
            }
            set { Ioc.Resolver = value; }
        }
    }
}
