using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Device;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Droid.Views.Sync;

namespace Alnetor.Droid.Views.OnBoarding.Dashboard
{
    /// <summary>
    /// The home screen after login: opens the group list, a new group, adding a data set, the
    /// sync and its warnings and errors, the field officer switch, the language, the privacy
    /// policy and the about box.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class DashboardView : BaseViewActivity<DashboardViewModel>
    {
        private const string DialogFragmentTag = "DashboardDialogFragmentTag";
        private bool _showTrainerList;
        private bool _handleAppStore;

        /// <summary>
        /// Bound to the view model: true opens the field officer list, which resets it on close.
        /// </summary>
        public bool ShowTrainerList
        {
            get { return _showTrainerList; }
            set
            {
                _showTrainerList = value;
                if (value)
                {
                    ShowDialog(new SecondTrainerSelection());
                }
            }
        }

        /// <summary>
        /// Bound to the view model: true (Update, when the server no longer takes this version) opens
        /// the app's store page.
        /// </summary>
        public bool HandleAppStore
        {
            get { return _handleAppStore; }
            set
            {
                _handleAppStore = value;
                if (value)
                {
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + PackageName)));
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.dashboard_view);
            // The activity's title is the app's label.
            AddToolBar(Title);

            var groupList = SetButtonText(Resource.Id.dashboardGroupList, AppResources.AvailableGroups);
            var newGroup = SetButtonText(Resource.Id.dashboardNewGroup, AppResources.AddNewGroup);
            var addDataset = SetButtonText(Resource.Id.dashboardAddDataset, AppResources.AddDataset);
            var sync = FindViewById<Button>(Resource.Id.dashboardSync);
            SetButtonText(Resource.Id.dashboardSyncWarnings, AppResources.SyncScreenWarnings).Click += (s, e) =>
            {
                // Only records that came back from an upload carry failure messages to list.
                if (ViewModel.SyncRecords?.Count > 0 && ViewModel.SyncRecords.TrueForAll(r => r.FailureMessages != null))
                {
                    ShowDialog(new SyncWarningAndErrorsFragment());
                }
            };
            SetButtonText(Resource.Id.dashboardSwitchTrainer, AppResources.FieldOfficer).Click += (s, e) => ViewModel.ShowTrainerList = true;
            SetButtonText(Resource.Id.dashboardLanguage, AppResources.Language).Click += (s, e) => StartActivity(new Intent(this, typeof(LanguageScreen)));
            SetButtonText(Resource.Id.dashboardPrivacy, AppResources.Privacy).Click += (s, e) => StartActivity(new Intent(this, typeof(PrivacyPolicy)));
            SetButtonText(Resource.Id.dashboardAbout, GetString(Resource.String.about_title)).Click += (s, e) => ShowAbout();

            // The version check of the sync asks the server about this app's version.
            ViewModel.AppVersion = Ioc.Resolve<IInformation>().DeviceAppVersion;

            var set = this.CreateBindingSet<DashboardView, DashboardViewModel>();
            set.Bind(Dialogs).For(d => d.Dialogs).To(vm => vm.CoreDialogs);
            set.Bind(this).For(v => v.ShowTrainerList).To(vm => vm.ShowTrainerList);
            set.Bind(this).For(v => v.HandleAppStore).To(vm => vm.HandleAppStore);
            set.Bind(groupList).For("Click").To(vm => vm.ShowGroupListCommand);
            set.Bind(newGroup).For("Click").To(vm => vm.AddGroupCommand);
            set.Bind(addDataset).For("Click").To(vm => vm.AddDatasetCommand);
            set.Bind(sync).For("Click").To(vm => vm.SyncCommand);
            // The sync button reads how many records wait for upload.
            set.Bind(sync).For(v => v.Text).To(vm => vm.UploadsInformation);
            Dialogs.DialogConfiguration.DialogContext = this;
            set.Apply();
        }

        private Button SetButtonText(int id, string text)
        {
            var button = FindViewById<Button>(id);
            button.Text = text;
            return button;
        }

        private void ShowDialog(MvxDialogFragment dialog)
        {
            dialog.ViewModel = ViewModel;
            dialog.Show(SupportFragmentManager.BeginTransaction(), DialogFragmentTag);
        }
    }
}
