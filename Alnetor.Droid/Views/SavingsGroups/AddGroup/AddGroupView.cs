/*
 * Android activity for the add-group screen. It hosts FragmentAddGroup, saves a group from a
 * toolbar button and gets a GPS fix to fill in the group's coordinates. When Android recreates the
 * activity, OnCreate builds a fresh view model and refills it from the Bundle keys that
 * OnSaveInstanceState wrote, so the two methods must keep the same keys and types. The location
 * flow checks a stored "denied" preference, whether the provider is enabled and the runtime
 * permission, then requests updates. OnLocationChanged takes the first fix, pushes it into the
 * view model and fragment, and stops the updates. OnPause also stops them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Android.App;
using Android.Locations;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Newtonsoft.Json;
using Alnetor.Core;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums;
using Alnetor.Core.Services.Analytics;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.ViewModels.Validation.Validations;
using Alnetor.Droid.Services.Analytics;
using Alnetor.Droid.Views.OnBoarding.Dashboard;
using Alnetor.Droid.Views.UiComponents;

namespace Alnetor.Droid.Views.SavingsGroups.AddGroup
{
    /// <summary>
    /// Portrait-only screen whose up navigation leads back to DashboardView.
    /// </summary>
    [Activity(ParentActivity = typeof(DashboardView), MainLauncher = false,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddGroupView : BaseViewActivity<AddGroupViewModel>, ILocationListener
    {
        private Button _saveButton;
        private const string DialogFragmentTag = "DialogFragmentTag";
        public const int LocationRequestId = 0;
        public const string LocationPermission = Android.Manifest.Permission.AccessCoarseLocation;
        protected const string CurrentFragmentTag = "CurrentFragmentTag";
        MvxFragment frag;
        /// <summary>
        /// Checks only the coarse permission, evaluated fresh on every read.
        /// </summary>
        public bool LocationPermissionGranted => ContextCompat.CheckSelfPermission(this, AddGroupView.LocationPermission) == Android.Content.PM.Permission.Granted;
        public event EventHandler<AuthorizationEventArgs> AuthorizationChanged;
        /// <summary>
        /// Used as the shared-preferences key for the location refusal; any non-empty stored value
        /// makes HandleLocationFor23 and the newer-API path of GetLocationViaButton return early.
        /// </summary>
        public string PermissionGrantedv1 = string.Empty;
        public const string promptLocation = "promptLocation";
        private const string NavModeBundleKey = "NavModeBundleKey";
        private const string IdOnServerBundleKey = "IdOnServerBundleKey";
        private const string SelectedTrainerIdBundleKey = "SelectedTrainerIdBundleKey";
        private const string DateofCreationBundleKey = "DateofCreationBundleKey";

        private const string GroupNameBundleKey = "GroupNameBundleKey";
        private const string NumberOfMembersBundleKey = "NumberOfMembersBundleKey";
        private const string TrainerTypeBundleKey = "TrainerType";

        private const string ShowGroupSaveResultPromptBundleKey = "ShowGroupSaveResultPromptBundleKey";
        private const string DatabaseOperationStatusBundleKey = "DatabaseOperationStatusBundleKey";
        private const string GroupBundleKey = "GroupBundleKey";
        /// <summary>
        /// Each key below is used by both OnSaveInstanceState and OnCreate, so renaming one side
        /// alone would make restore read null or 0.
        /// </summary>
        private const string ScreenStateBundleKey = "ScreenSettingsBundleKey";

        /// <summary>
        /// Set while the GPS progress dialog is shown and reset to null when it is hidden, so
        /// hiding twice is harmless.
        /// </summary>
        CustomProgressDialog _gpsProgressDialog;
        /// <summary>
        /// Overwritten by HandleLocationFor23 (best provider) or GetLocationViaButton (GPS) just
        /// before updates are requested.
        /// </summary>
        string locationProvider = string.Empty;
        LocationManager locationManager;
        /// <summary>
        /// Request code that OnRequestPermissionsResult matches on to record a refusal.
        /// </summary>
        const int RequestLocationId = 0;
        /// <summary>
        /// Coarse comes first, so grantResults[0] in OnRequestPermissionsResult refers to the
        /// coarse permission.
        /// </summary>
        readonly string[] PermissionsLocation =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation
        };
        public const string locationPopup = "locationPopup";

        public bool AuthorizationChangedRegistered { get; set; }
        protected override void OnCreate(Bundle inState)
        {
            base.OnCreate(inState);
            // Only on recreation: a new view model is created and started, then every saved field
            // is written back before the layout, bindings and fragment use it.
            if (inState != null)
            {
                ViewModel = new AddGroupViewModel();
                ViewModel.Start();

                var navMode = inState.GetInt(NavModeBundleKey);
                var idOnServer = inState.GetInt(IdOnServerBundleKey);
                var selectedTrainerId = inState.GetInt(SelectedTrainerIdBundleKey);
                var DateofCreation = inState.GetString(DateofCreationBundleKey);

                ViewModel.DateFirstTrained = new ValidableProperty2<string>() { Value = DateofCreation };
                // The nav mode was saved as an int and is cast back to ViewModelNavType here.
                ViewModel.SetEnvironment((ViewModelNavType)navMode, idOnServer);
                ViewModel.SelectedTrainerId = selectedTrainerId;
                ViewModel.ShowGroupSaveResultPrompt = inState.GetBoolean(ShowGroupSaveResultPromptBundleKey);
                ViewModel.DatabaseOperationStatus =
                    (DatabaseOperationStatus)inState.GetInt(DatabaseOperationStatusBundleKey);

                var serializedGroup = inState.GetString(GroupBundleKey);
                // The group travels through the Bundle as a JSON string because the Bundle cannot
                // hold the object itself.
                ViewModel.Group = JsonConvert.DeserializeObject<SavingsGroup>(serializedGroup);

                // The screen-state dictionary values come back as plain objects, which is why
                // OnResume reads them with "as bool?".
                ViewModel.ScreenState =
                    JsonConvert.DeserializeObject<
                        Dictionary<AddGroupViewModel.ScreenStateOptions, object>>(
                        inState.GetString(ScreenStateBundleKey));

                ViewModel.GroupName = new ValidableProperty2<string>() { Value = inState.GetString(GroupNameBundleKey) };
                // The member count is stored as an int, so text that failed to parse on save (for
                // example "" or "abc") comes back as "0".
                var members = inState.GetInt(NumberOfMembersBundleKey);
                ViewModel.MemberAtCreation = new ValidableProperty2<string>() { Value = members.ToString() };

                ViewModel.TrainerType = inState.GetString(TrainerTypeBundleKey);
            }

            SetContentView(Resource.Layout.AddGroupView);
            // The provider must be assigned before StartTimer, and later StopTimer calls in this
            // class rely on the same provider instance.
            ViewModel.AnalyticsService.AnalyticsProvider = new AnalyticsProvider(this);
            ViewModel.AnalyticsService.AnalyticsProvider.StartTimer("add_group");
            AddToolBar(AppResources.AddNewGroup);

            // The save button sits in the shared toolbar layout, so it is found by id and made
            // visible here.
            _saveButton = FindViewById<Button>(Resource.Id.ToolbarActionMenuPrimaryButton);
            _saveButton.Text = AppResources.Save;
            _saveButton.Visibility = ViewStates.Visible;
            _saveButton.Click += SaveGroup;

            // Dialogs is bound to the view model's CoreDialogs. DialogContext is set before Apply
            // so dialogs raised by the binding have this activity as their context.
            Dialogs.PreventAlertReset = true;
            var binding = this.CreateBindingSet<AddGroupView, AddGroupViewModel>();
            binding.Bind(Dialogs).For(item => item.Dialogs).To(Vm => Vm.CoreDialogs);

            Dialogs.DialogConfiguration.DialogContext = this;
            binding.Apply();

            //Find Location Setup
            ViewModel.ActionShowGpsTimedOut = ActionShowGpsTimedOut;
            // Lets the view model show or hide the GPS progress dialog and report a timeout
            // without referring to Android types.
            ViewModel.ActionShowGpsProgressDialog = ActionShowGpsProgressDialog;
            ViewModel.ActionHideGpsProgressDialog = ActionHideGpsProgressDialog;
            // Every location method and OnPause use this manager, so it must be assigned before
            // any of them can run.
            locationManager = (LocationManager)GetSystemService(LocationService);
            // Runs last, so the fragment receives the view model once it has been fully restored.
            LoadCurrentFragment();
        }
        protected override void OnPause()
        {
            base.OnPause();
            // Removing the listener here keeps GPS from running while the screen is not in the
            // foreground.
            StopLocation();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Stays false when the key is absent; becomes null if the stored value is not a bool.
            Boolean? trainersLoaded = false;

            if (ViewModel.ScreenState.ContainsKey(AddGroupViewModel.ScreenStateOptions.TrainersReloaded))
            {
                trainersLoaded = ViewModel.ScreenState[AddGroupViewModel.ScreenStateOptions.TrainersReloaded] as bool?;
            }

            // A pending save-result prompt survives recreation through the Bundle flag and is
            // shown again on resume.
            if (ViewModel.ShowGroupSaveResultPrompt)
            {
                ViewModel.AddGroupResultPrompt();
            }
            else if (ViewModel.Navmode == ViewModelNavType.NewItemFromDashboard)
            {
                if (trainersLoaded != null && (bool)trainersLoaded)
                {
                }
            }
            else if (ViewModel.Navmode == ViewModelNavType.DetailsFromList)
            {
                if (trainersLoaded != null && (bool)trainersLoaded)
                {
                }
            }
        }

        /// <summary>
        /// Mirrors OnCreate: every value written here is read back under the same key there.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(DateofCreationBundleKey, ViewModel.DateFirstTrained.Value);
            outState.PutInt(NavModeBundleKey, (int)ViewModel.Navmode);
            outState.PutInt(IdOnServerBundleKey, ViewModel.IdOnServer);
            outState.PutInt(SelectedTrainerIdBundleKey, ViewModel.SelectedTrainerId);
            outState.PutBoolean(ShowGroupSaveResultPromptBundleKey, ViewModel.ShowGroupSaveResultPrompt);
            outState.PutInt(DatabaseOperationStatusBundleKey, (int)ViewModel.DatabaseOperationStatus);
            outState.PutString(GroupNameBundleKey, ViewModel.GroupName.Value);

            var serializedGroup = JsonConvert.SerializeObject(ViewModel.Group);
            outState.PutString(GroupBundleKey, serializedGroup);

            var serializedScreenState = JsonConvert.SerializeObject(ViewModel.ScreenState);
            outState.PutString(ScreenStateBundleKey, serializedScreenState);
            int members = 0;
            // TryParse leaves members at 0 when the text is empty or not numeric.
            int.TryParse(ViewModel.MemberAtCreation.Value, out  members);

            outState.PutInt(NumberOfMembersBundleKey, members);
            outState.PutString(TrainerTypeBundleKey, ViewModel.TrainerType);
        }

        /// <summary>
        /// After recreation the fragment manager already holds the fragment under
        /// CurrentFragmentTag, so that instance is reused. It still needs its ViewModel set,
        /// because OnCreate created a new one. Replace then places it in the container.
        /// </summary>
        void LoadCurrentFragment()
        {
            frag = SupportFragmentManager.FindFragmentByTag(CurrentFragmentTag) as MvxFragment;

            var ft = SupportFragmentManager.BeginTransaction();
            if (frag == null)
            {
                frag = new FragmentAddGroup();
            }
            frag.ViewModel = ViewModel;
            ft.Replace(Resource.Id.llFragmentAddGroup, frag, CurrentFragmentTag);
            ft.Commit();
        }

        /// <summary>
        /// Posted to the UI thread so the view model can call it from a timer or other background
        /// thread.
        /// </summary>
        public void ActionShowGpsTimedOut(string message)
        {
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, message, ToastLength.Short).Show();
            });
        }

        public void ActionShowGpsProgressDialog()
        {
            // The tag lookup keeps a second dialog from stacking on top of one that is already
            // shown.
            var existingDialog = SupportFragmentManager.FindFragmentByTag("CustomProgressDialogTAG");
            if (existingDialog == null)
            {
                _gpsProgressDialog = new CustomProgressDialog();
                var arguments = new Bundle();
                arguments.PutString("MessageBundleKey", AppResources.GetLocationProgressText);
                arguments.PutString("ButtonTextkey", AppResources.SkipLocation);
                arguments.PutBoolean("ShowButtonKey", true);
                _gpsProgressDialog.Arguments = arguments;
                _gpsProgressDialog.Cancelable = false;
                var ft = SupportFragmentManager.BeginTransaction();
                // Skip button: stops the "get_gps" timer as skipped, hides the dialog, stops
                // updates, sets _skipLocation and cancels the location timer, then continues the
                // save without a location.
                _gpsProgressDialog.ButtonEventHandler += (object o, EventArgs s) =>
                {
                    ViewModel.AnalyticsService.AnalyticsProvider.StopTimer("get_gps", "skipped");
                    ActionHideGpsProgressDialog();
                    locationManager.RemoveUpdates(this);
                    ViewModel._skipLocation = true;
                    //remove timer for location submission process
                    ViewModel.PlatformService.DisableTimer();
                    ViewModel.HandleLocationAndSaveGroup();
                };

                RunOnUiThread(() =>
                {
                    _gpsProgressDialog.Show(ft, "CustomProgressDialogTAG");
                });
            }
        }

        public void ActionHideGpsProgressDialog()
        {
            if (_gpsProgressDialog != null)
            {
                // DismissAllowingStateLoss avoids the exception a normal dismiss throws after the
                // activity state has been saved.
                _gpsProgressDialog.DismissAllowingStateLoss();
                _gpsProgressDialog = null;
            }
        }

        /// <summary>
        /// The button is disabled only while HandleLocationAndSaveGroup runs. The finally block
        /// re-enables it when that call returns or throws.
        /// </summary>
        void SaveGroup(object sender, EventArgs e)
        {
            try
            {
                _saveButton.Enabled = false;
                ViewModel.HandleLocationAndSaveGroup();
            }
            finally
            {
                _saveButton.Enabled = true;
            }

        }


        /// <summary>
        /// Up navigation raises the cancel prompt instead of leaving; returning true consumes the
        /// event.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                ViewModel.ShowCancelPrompt = true;
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// base is not called, so back never closes the screen directly; leaving is decided through
        /// the cancel prompt.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.ShowCancelPrompt = true;
        }


        public void StopLocation()
        {
            locationManager.RemoveUpdates(this);
        }
        /// <summary>
        /// Alert callback: buttonNumber 1 opens the system location settings. Any other value
        /// stores "denied" under PermissionGrantedv1 and clears hasExplicitPermission, which blocks
        /// later automatic location attempts.
        /// </summary>
        private void OpenGPSSettings(int buttonNumber)
        {
            var prefEditor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();

            if (buttonNumber == 1)
            {
                var intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                StartActivity(intent);
            }
            else
            {
                prefEditor.PutString(PermissionGrantedv1, "denied");
                prefEditor.Apply();
                ViewModel.hasExplicitPermission = false;
            }
        }
        /// <summary>
        /// Picks the best enabled fine/high-power provider. It stops if a refusal is stored,
        /// prompts if GPS is off, and asks for runtime permissions if fine location is not granted.
        /// Updates start only for a new group from the dashboard.
        /// </summary>
        public void HandleLocationFor23()
        {
            Criteria locationCriteria = new Criteria
            {
                Accuracy = Accuracy.Fine,
                PowerRequirement = Power.High
            };

            // With enabledOnly true, only providers that are currently on are considered.
            locationProvider = locationManager.GetBestProvider(locationCriteria, true);


            if (!string.IsNullOrEmpty(PreferenceManager.GetDefaultSharedPreferences(this).GetString(PermissionGrantedv1, null)))
            {
                return;
            }

            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                ViewModel.ShowAlert(string.Empty, AppResources.PromptGPS, new[] { AppResources.PromptGPSButtonDoNotAllow, AppResources.PromptGPSButtonAllow }, OpenGPSSettings);
            }
            else if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                if (ViewModel.Navmode == ViewModelNavType.NewItemFromDashboard)
                {
                    // A minTime of 0 ms and minDistance of 0 m give the first fix as soon as
                    // possible; OnLocationChanged removes the listener after that fix.
                    locationManager.RequestLocationUpdates(locationProvider, 0L, 0f, this);
                    ViewModel.AnalyticsService.AnalyticsProvider.StartTimer("get_gps");
                }
            }
            else
            {
                RequestPermissions(PermissionsLocation, AddGroupView.RequestLocationId);

            }
        }

        /// <summary>
        /// A refusal is recorded only for this request code, when results exist and the first
        /// (coarse) result is not granted. An empty result array, as after a cancelled dialog,
        /// records nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == AddGroupView.RequestLocationId && grantResults.Length > 0 && grantResults[0] != Android.Content.PM.Permission.Granted)
            {
                var prefEditor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
                prefEditor.PutString(PermissionGrantedv1, "denied");
                prefEditor.Apply();
            }
        }
        /// <summary>
        /// Button-driven lookup that always uses the GPS provider. At API 22 and below there is no
        /// runtime permission, so an enabled GPS starts updates and the timeout dialog at once.
        /// Above 22 the stored-refusal, enabled-provider and permission checks of
        /// HandleLocationFor23 apply.
        /// </summary>
        public void GetLocationViaButton()
        {
            Criteria locationCriteria = new Criteria
            {
                Accuracy = Accuracy.Fine,
                PowerRequirement = Power.High
            };
            locationProvider = LocationManager.GpsProvider;

            string permissionSetting = PreferenceManager.GetDefaultSharedPreferences(this).GetString(PermissionGrantedv1, null);

            // On API 22 and below, the GPS prompt appears only when no refusal is stored under
            // PermissionGrantedv1.
            if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.LollipopMr1)
            {
                if (locationManager.IsProviderEnabled(locationProvider))
                {
                    locationManager.RequestLocationUpdates(locationProvider, 0L, 1f, this);
                    ViewModel.AnalyticsService.AnalyticsProvider.StartTimer("get_gps");
                    ViewModel.SetupGpsProgressDialog(ViewModel.LocationSearchTimedOut);
                }
                else
                {
                    if (string.IsNullOrEmpty(permissionSetting))
                    {
                        ViewModel.ShowAlert(string.Empty, AppResources.PromptGPS, new[] { AppResources.PromptGPSButtonDoNotAllow, AppResources.PromptGPSButtonAllow }, OpenGPSSettings);
                    }
                }
            }
            else if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Lollipop)
            {
                if (!string.IsNullOrEmpty(PreferenceManager.GetDefaultSharedPreferences(this).GetString(PermissionGrantedv1, null)))
                {
                    return;
                }
                if (!locationManager.IsProviderEnabled(locationProvider))
                {
                    ViewModel.ShowAlert(string.Empty, AppResources.PromptGPS, new[] { AppResources.PromptGPSButtonDoNotAllow, AppResources.PromptGPSButtonAllow }, OpenGPSSettings);
                }
                else if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
                {
                    // Here minTime is 1 ms and minDistance 0 m. The older-API path above uses 0 ms
                    // and 1 m instead.
                    locationManager.RequestLocationUpdates(locationProvider, 1L, 0f, this);
                    ViewModel.SetupGpsProgressDialog(ViewModel.LocationSearchTimedOut);
                }
                else
                {
                    RequestPermissions(PermissionsLocation, AddGroupView.RequestLocationId);
                }
            }
        }


        /// <summary>
        /// One-shot handler: the first non-null fix is rounded to 5 decimals (12.3456789 becomes
        /// 12.34568). It is written to the group, the view model's two coordinate pairs, the
        /// manual-entry fields and the fragment, and then updates are removed.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            if (location != null)
            {
                double latitude = System.Math.Round(location.Latitude, 5);
                double longitude = System.Math.Round(location.Longitude, 5);
                ViewModel.Group.Latitude = latitude;
                ViewModel.Latitude = latitude;
                ViewModel.lat = latitude;
                ViewModel.Group.Longitude = longitude;
                ViewModel.Longitude = longitude;
                ViewModel.lng = longitude;
                UpdateManualLocationViews(latitude, longitude);
                Android.Support.V4.App.Fragment fragment = SupportFragmentManager.FindFragmentByTag("CustomProgressDialogTAG");
                FragmentAddGroup currentFragment = SupportFragmentManager.FindFragmentByTag(CurrentFragmentTag) as FragmentAddGroup;
                if (currentFragment != null)
                {
                    currentFragment.HandleLocationFromParentActivity(location);
                }

                // A showing progress dialog means the user is waiting on the lookup, so
                // LocationFound closes it and continues the flow.
                if (fragment != null)
                {
                    LocationFound();
                }
                locationManager.RemoveUpdates(this);
                ViewModel.AnalyticsService.AnalyticsProvider.StopTimer("get_gps", "successful");
            }
        }

        /// <summary>
        /// Splits each coordinate's invariant-culture text at the decimal point into whole and
        /// fraction fields; the sign stays in the whole part. For -1.23457 that gives "-1" and
        /// "23457", with direction 0 because the value is not above 0.
        /// </summary>
        private void UpdateManualLocationViews(double latitude, double longitude)
        {
            ViewModel.GroupLatitude.Value = latitude.ToString(CultureInfo.InvariantCulture).Split('.')[0];
            ViewModel.GroupLatitudeFraction.Value = latitude.ToString(CultureInfo.InvariantCulture).Split('.')[1];
            ViewModel.SelectedLatitudeDirectionId = latitude > 0 ? 1 : 0;

            ViewModel.GroupLongitude.Value = longitude.ToString(CultureInfo.InvariantCulture).Split('.')[0];
            ViewModel.GroupLongitudeFraction.Value = longitude.ToString(CultureInfo.InvariantCulture).Split('.')[1];
            ViewModel.SelectedLongitudeDirectionId = longitude > 0 ? 1 : 0;
        }

        /// <summary>
        /// Hides the dialog and cancels the timeout. If the user had already pressed save, the save
        /// resumes with the new coordinates. In details mode the coordinates are shown in an alert,
        /// with ViewModel.DisplayCordinateTimeInMilliSecond passed as its last argument.
        /// </summary>
        private void LocationFound()
        {
            ActionHideGpsProgressDialog();
            //remove timer for location submission process
            ViewModel.PlatformService.DisableTimer();
            if (ViewModel._userSaved)
            {
                ViewModel.HandleLocationAndSaveGroup();
            }
            else if (ViewModel.Navmode == ViewModelNavType.DetailsFromList)
            {

                ViewModel.ShowAlert(AppResources.LocationFound,
                    AppResources.Latitude + "  \t\t\t" + ViewModel.Group.Latitude.ToString()
                    + "\n\n" + AppResources.Longitude + " \t\t\t" + ViewModel.Group.Longitude.ToString(), null, null,
                    ViewModel.DisplayCordinateTimeInMilliSecond);
            }
        }



        /// <summary>
        /// Required by ILocationListener; provider and status changes are ignored, since enablement
        /// is checked before each request.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }
    }
}
