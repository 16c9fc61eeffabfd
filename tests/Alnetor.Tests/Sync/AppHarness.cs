using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Alnetor.Core;
using Alnetor.Core.Enums;
using Alnetor.Core.Enums.SavingsGroups;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Analytics;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.UiTemplates.Alert;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Server;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Json;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

namespace Alnetor.Tests.Sync
{
    /// <summary>
    /// The app as the platform builds it (Setup.CreateApp), with its own database under a temp HOME, against the
    /// stand-in server on a free 127.0.0.1 port. It is also the presenter: shown view models are loaded and kept.
    /// </summary>
    public sealed class AppHarness : IMvxViewDispatcher, IDisposable
    {
        public WebApplication Server;
        public string Home;
        public bool Connected = true;
        public readonly List<IMvxViewModel> Shown = new List<IMvxViewModel>();
        public readonly List<IAlertDialog> Alerts = new List<IAlertDialog>();
        private readonly List<string> _homes = new List<string>();
        private static readonly string[] Settings = { "HOME", "ALNETOR_ROOT_URL", "ALNETOR_VERSIONING_URL" };
        private readonly string[] _settingsBefore = Array.ConvertAll(Settings, Environment.GetEnvironmentVariable);

        public static async Task<AppHarness> StartAsync(string seedPath = null)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            var args = new List<string> { "--urls", url };
            if (seedPath != null)
                args.AddRange(new[] { "--seed", seedPath });
            var harness = new AppHarness { Server = BackendServer.Create(args.ToArray()) };
            await harness.Server.StartAsync();
            Environment.SetEnvironmentVariable("ALNETOR_ROOT_URL", url + "/");
            Environment.SetEnvironmentVariable("ALNETOR_VERSIONING_URL", url + "/versioning/v2/");
            harness.StartApp(fresh: true);
            return harness;
        }

        /// <summary>Starts the app again, on the same device files or on a fresh device.</summary>
        public void StartApp(bool fresh)
        {
            if (fresh)
            {
                Home = Path.Combine(Path.GetTempPath(), "alnetor-sync-" + Guid.NewGuid().ToString("N"));
                _homes.Add(Directory.CreateDirectory(Home).FullName);
            }
            Environment.SetEnvironmentVariable("HOME", Home);
            // On the device the app's folder always exists.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Mvx.ClearAll();
            Shown.Clear();
            Mvx.RegisterSingleton<IMvxViewDispatcher>(this);
            var app = new App();
            var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "alnetor1.db3");
            AsyncHelper.RunSync(() => app.Configure(dbPath, new SQLitePlatformAndroidN()));
            Mvx.RegisterType<IPasswordHasher, Sha256Hasher>();
            Mvx.RegisterType<IMvxJsonConverter, JsonConverter>();
            Mvx.RegisterType<IJsonExceptionEvaluator, JsonConverter>();
            Mvx.RegisterSingleton<IPlatformFunctionalityService>(new Device(this));
            new App();
            Mvx.Resolve<IMvxAppStart>().Start();
        }

        /// <summary>Logs in through the login screen (picking the trainer when the server offers several).</summary>
        public async Task<DashboardViewModel> LoginAsync(string username, string password, int misId, int trainerId = 0)
        {
            var login = (LoginViewModel)Shown.Last();
            if (login.MisList.Count == 0)
            {
                login.RefreshMisList.Execute();
                await Until(() => !login.ProgressVisible);
            }
            login.SelectedMis = login.MisList.Single(m => m.IdOnServer == misId);
            login.Username = username;
            login.Password = password;
            login.Login.Execute(true);
            await Until(() => !login.ProgressVisible);
            if (login.Trainers?.Count > 0)
            {
                login.TrainerId = trainerId;
                login.ShouldNavigate = true;
                login.Login.Execute(false);
                await Until(() => !login.ProgressVisible);
            }
            return Shown.Last() as DashboardViewModel;
        }

        /// <summary>Registers a group from the dashboard, with its location typed in.</summary>
        public AddGroupViewModel AddGroup(DashboardViewModel dashboard, string name, int trainerId)
        {
            dashboard.AddGroupCommand.Execute();
            var group = (AddGroupViewModel)Shown.Last();
            group.GroupName.Value = name;
            group.SelectedTrainerId = trainerId;
            group.DateFirstTrained.Value = DateTime.Today.AddDays(-30).ToShortDateString();
            group.MemberAtCreation.Value = "20";
            group.LocationCaptureMode = LocationCaptureMode.Manual;
            group.GroupLatitude.Value = "1";
            group.GroupLatitudeFraction.Value = "2345";
            group.SelectedLatitudeDirectionId = 1;
            group.GroupLongitude.Value = "36";
            group.GroupLongitudeFraction.Value = "5";
            group.SelectedLongitudeDirectionId = 1;
            group.HandleLocationAndSaveGroup();
            Alerts.Last().ButtonClickedCallback(0);
            return group;
        }

        /// <summary>Enters the first cycle and a meeting data set on the data set screen and saves them.</summary>
        public async Task SaveDatasetAsync(DatasetViewModel dataset)
        {
            var cycle = dataset.CycleData;
            cycle.VbtfCycleNumber.Value = "1";
            cycle.VbtfDateStart.Value = DateTime.Today.AddDays(-20).ToShortDateString();
            cycle.VbtfMembersCount.Value = "20";
            cycle.VbtfSavingsReinvested.Value = "0";
            cycle.VbtfProperty.Value = "0";
            var data = dataset.DatasetDataContent;
            data.VbtfDataCollectionDate.Value = DateTime.Today.AddDays(-1).ToShortDateString();
            foreach (var (field, value) in new[] { (data.VbtfRegisteredMember, "20"), (data.VbtfRegisteredWomen, "12"),
                         (data.VbtfMembrsAttendance, "18"), (data.VbtfDropout, "0"), (data.VbtfSavings, "5000"),
                         (data.VbtfLoansOutstanding, "3000"), (data.VbtfNoOfLoansOutstanding, "4"), (data.VbtfWriteOff, "0"),
                         (data.VbtfLoanFundCashInBox, "2100"), (data.VbtfBankBalance, "0"), (data.VbtfSocialFundBalance, "300"),
                         (data.VbtfPropertyNow, "0"), (data.VbtfExternlebts, "0"), (data.VbtfDividendPaidThisCycle, "0"),
                         (data.VbtfIsEndCycleDividend, "No") })
                field.Value = value;
            dataset.SdfScreen.UiComponents.First(f => f.FieldType == "text").Value.Value = "Church hall";
            dataset.ActionShowDasetSaveResultToast = () => { };
            dataset.ValidateAndSaveDataset(AppResources.AcceptAndSave);
            await Until(() => !Shown.Contains(dataset));
        }

        public async Task SyncAsync(DashboardViewModel dashboard)
        {
            dashboard.SyncCommand.Execute();
            await Until(() => !dashboard.Syncing);
        }

        public static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 600 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done(), "timed out");
        }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            var viewModel = new MvxViewModelLoader().LoadViewModel(request, null);
            // As the views do: they hand the view model an analytics provider and show each alert it raises.
            if (viewModel.GetType().GetProperty("AnalyticsService")?.GetValue(viewModel) is AnalyticsService analytics)
                analytics.AnalyticsProvider = new Analytics();
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) =>
            {
                var alert = e.PropertyName == "CoreDialogs" ? ((IViewModelsWithDialogs)sender).CoreDialogs.AlertDialog : null;
                if (alert?.Visible == true)
                    Alerts.Add(alert);
            };
            Shown.Add(viewModel);
            return true;
        }

        public bool Close(IMvxViewModel viewModel) => Shown.Remove(viewModel);

        public void Dispose()
        {
            SQLite.SQLiteAsyncConnection.ResetPool();
            Server.StopAsync().Wait();
            for (var i = 0; i < Settings.Length; i++)
                Environment.SetEnvironmentVariable(Settings[i], _settingsBefore[i]);
            _homes.ForEach(home => Directory.Delete(home, true));
        }

        // The platform services Setup registers from 003, as small doubles.
        private class Sha256Hasher : IPasswordHasher
        {
            public string GetOfflineHash(string text) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private class Analytics : AnalyticsProviderBase
        {
        }

        private class JsonConverter : MvxJsonConverter, IJsonExceptionEvaluator
        {
            public bool IsJsonSerializationException(Exception exception) => exception is Newtonsoft.Json.JsonException;
        }

        private class Device : IPlatformFunctionalityService
        {
            private readonly AppHarness _harness;
            public Device(AppHarness harness) => _harness = harness;
            public bool ConnectionExists => _harness.Connected;
            public string ActiveLanguage => "en";
            public bool CheckSystemVersion(int major, int minor) => true;
            public Platforms Platform => Platforms.Android;
            public ILocationHelper LocationHelper { get; set; }
            public void SetTimeOut(Action callback, double timeout) { }
            public void DisableTimer() { }
            public bool SupportsOnDemandPermissions => false;
        }
    }
}
