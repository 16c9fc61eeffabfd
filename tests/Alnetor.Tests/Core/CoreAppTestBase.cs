/*
 * Starts the app's core over a database file unique to each test instance, then registers test
 * doubles for the platform services in the static Mvx container. The constructor clears the
 * container and starts once, and a test may call StartApp again to reopen the app on the same
 * file. Dispose closes SQLite's pooled connections before deleting the file.
 */
using System;
using System.IO;
using Alnetor.Core;
using Alnetor.Core.Enums;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.Services.PlatformFunctionality;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using SQLite.Net.Platform.XamarinAndroid;

namespace Alnetor.Tests.Core
{
    /// <summary>The app as the platform starts it, over a fresh temp database, with test doubles for the platform's services.</summary>
    public abstract class CoreAppTestBase : IDisposable
    {
        protected readonly string DbPath = Path.Combine(Path.GetTempPath(), $"alnetor-core-{Guid.NewGuid()}.db3");

        protected CoreAppTestBase()
        {
            // Drops the registrations a previous test left in the static container, so each test
            // starts from an empty one.
            Mvx.ClearAll();
            StartApp();
        }

        protected void StartApp()
        {
            var app = new App();
            app.Configure(DbPath, new SQLitePlatformAndroidN()).GetAwaiter().GetResult();
            new MvvmCross.Plugins.Json.PluginLoader().EnsureLoaded();
            Mvx.RegisterSingleton<IPlatformFunctionalityService>(new OfflinePlatform());
            Mvx.RegisterSingleton<IPasswordHasher>(new PlainHasher());
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new NoScreens());
        }

        public void Dispose()
        {
            // Closes every pooled connection so none still holds the file when it is deleted.
            SQLite.SQLiteAsyncConnection.ResetPool();
            File.Delete(DbPath);
        }

        private class NoScreens : IMvxViewDispatcher
        {
            public bool ShowViewModel(MvxViewModelRequest request) => true;
            public bool Close(IMvxViewModel viewModel) => true;
        }

        private class PlainHasher : IPasswordHasher
        {
            /// <summary>
            /// Any offline hash the app stores is therefore the very text passed in.
            /// </summary>
            public string GetOfflineHash(string stringToHash) => stringToHash;
        }

        private class OfflinePlatform : IPlatformFunctionalityService
        {
            public bool ConnectionExists => false;
            public string ActiveLanguage => "en-GB";
            public bool CheckSystemVersion(int major, int minor) => true;
            public Platforms Platform => Platforms.Android;
            public ILocationHelper LocationHelper { get; set; }
            public void SetTimeOut(Action callback, double timeout) { }
            public void DisableTimer() { }
            public bool SupportsOnDemandPermissions => false;
        }
    }
}
