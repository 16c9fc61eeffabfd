/*
 * Sets up the app for MvvmCross. The constructor registers each creatable type whose name ends in
 * "Service" as a lazy singleton behind its interfaces, makes LoginViewModel the start view model,
 * registers the sync record updater and bootstraps the converter. Configure must run after
 * construction because it resolves the database setup service from that registration. It then
 * forwards the service's log events to the logging service as debug messages.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Alnetor.Core.Map;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Database.Setup;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.Synchronization.Upload;
using Alnetor.Core.ViewModels;
using Alnetor.Core.ViewModels.OnBoarding;
using RENNOTIA.Mobile.DatabaseLib.Logging;
using SQLite.Net.Interop;

namespace Alnetor.Core
{
    public class App : MvxApplication
    {
        public static bool MvxRegistered { get; private set; }

        public App()
        {
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<LoginViewModel>());

            Mvx.RegisterType<ISyncRecordUpdater, SyncRecordUpdater>();
            
            MvxRegistered = true;
            
            Converter.Bootstrap();
        }

        public async Task Configure(string dbPath, ISQLitePlatform platform)
        {
            var service = Mvx.Resolve<IDatabaseSetupService>();
            // The handler is attached before InitializeDatabase is awaited, so events raised
            // during setup are logged too.
            service.EventOccured += DbSetupServiceOnEventOccured;
            await service.InitializeDatabase(dbPath, platform);
        }

        private void DbSetupServiceOnEventOccured(object sender, LogEvent logEvent)
        {
            Mvx.Resolve<ILoggingService>()
                .Debug(logEvent.Information);
        }
    }
}
