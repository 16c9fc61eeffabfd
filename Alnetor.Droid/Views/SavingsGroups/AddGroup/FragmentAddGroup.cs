/*
 * Drives the Android screen for creating or editing a savings group, binding its inputs to an
 * AddGroupViewModel through MvvmCross and reflecting the view model's validation errors back onto
 * the form. OnCreateView finds the views, sets localized labels, wires click and radio handlers,
 * and applies the bindings, in that order. The fragment also acts as the callback target for a
 * trainer picker dialog, a date picker and a progress dialog. Location input is either typed as
 * hemisphere plus value, or captured by the hosting AddGroupView activity, which pushes fixes back
 * through HandleLocationFromParentActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform.Converters;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.ViewModels.Validation.Validations;
using Alnetor.Droid.Views.UiComponents;
using TalbeZo.Forms;
using TalbeZo.Forms.Validation;
using Alnetor.Core.Enums.SavingsGroups;
using Alnetor.Core.Converters;
using Alnetor.Droid.Services.Analytics;
using Alnetor.Core.Enums;

namespace Alnetor.Droid.Views.SavingsGroups.AddGroup
{
    /// <summary>
    /// Each implemented interface makes this fragment the listener for one dialog: the trainer
    /// picker calls SelectedTrainerName, the date picker calls GetDate, and the progress dialog
    /// calls SkipLocation or CancelButton.
    /// </summary>
    public class FragmentAddGroup : BaseMvxFragment, TrainersFragment.ISelectedTrainer, DatePickerFragment.IDatePickerListener, CustomProgressDialog.ICustomProgressDialogListner
    {
        #region Properties
        /// <summary>
        /// Holds the joined validation messages and is rebuilt from empty on every ValidationErrors
        /// set.
        /// </summary>
        private string errors = string.Empty;
        private EditText _groupName;
        private EditText _noOfMember;
        private TextView _groupTrainedBy;
        private TextView _trainerType;
        private TextView _errorLabel;
        /// <summary>
        /// Kept so SelectedTrainerName can dismiss the picker; OnCreateView recovers it by tag when
        /// the fragment's view is rebuilt.
        /// </summary>
        private TrainersFragment _dialogFragment;
        private const string DialogFragmentTag = "DialogFragmentTag";
        private TextView _dateOfTraining;
        private CustomProgressDialog _customProgressDialog;

        /// <summary>
        /// Reuses a progress dialog already registered under its tag, so a recreated fragment
        /// shares the dialog on screen instead of opening a second one.
        /// </summary>
        private CustomProgressDialog CustomProgressDialog
        {
            get
            {
                if (_customProgressDialog != null)
                {
                    return _customProgressDialog;
                }
                var existingProgressDialog =
                    Activity.SupportFragmentManager.FindFragmentByTag("CustomProgressDialogTAG");
                if (existingProgressDialog != null)
                {
                    _customProgressDialog = (CustomProgressDialog) existingProgressDialog;
                }
                else
                {
                    _customProgressDialog = new CustomProgressDialog();
                }

                // The target fragment and request code 300 are set on every get, so a dialog
                // recovered from the manager is also pointed at this instance.
                _customProgressDialog.SetTargetFragment(this, 300);
                return _customProgressDialog;
            }
        }

        public const int LocationRequestId = 0;
        public const string CurrentFragmentTag = "CurrentFragmentTag";
        public const string LocationPermission = "android.permission.ACCESS_FINE_LOCATION";
        /// <summary>
        /// These four names are compared with the Name of each field in a validation Error to pick
        /// which input to highlight.
        /// </summary>
        public const string GroupName = "ValidableGroupName";
        public const string SelectedTrainerId = "ValidableSelectedTrainer";
        public const string DateFirstTrained = "ValidableDateFirstTrained";
        public const string MemberAtCreation = "ValidableMemberAtCreation";
        public const string promptLocation = "promptLocation";

        private Button _gpsButton;
        private EditText _latitudeEditText,_latitudeFractionEditText, _longitudeEditText, _longitudeFractionEditText;
        private RadioButton _latitudeNorthRadioButton, _latitudeSouthRadioButton, _longitudeEastRadioButton, _longitudeWestRadioButton;
        private RadioGroup _longitudeRadioGroup, _latitudeRadioGroup,_selectLocationMode;
        private RadioButton _manualLocationRadioButton, _gpsLocationRadioButton;
        private View _manualLocationContainer,_gpsLocationContainer;
        private TextView _groupNameLabel, _groupTrainedByLabel, _dateOfTrainingLabel, _groupMembersLabel, _latitudeLabel, _longitudeLabel;
        private RelativeLayout _latitudeViewFromLocation, _longitudeViewFromLocation;
        private TextView _locationLatitudeLabel, _locationLongitudeLabel, _latitudeFromLocation, _longitudeFromLocation;
        /// <summary>
        /// Assigned in OnAttach, which runs before OnCreateView, so handlers and binding setters
        /// can use it.
        /// </summary>
        private AddGroupView parentActivity;
        #endregion

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // BindingInflate builds the layout with the MvvmCross binding context, so SetBindings
            // must run only after this view exists.
            var view = this.BindingInflate(Resource.Layout.FragmentAddGroup, container, false);

            _errorLabel = view.FindViewById<TextView>(Resource.Id.addGroupErrorlabel);

            _groupName = view.FindViewById<EditText>(Resource.Id.addGroupEditTextName);
            _groupTrainedBy = view.FindViewById<TextView>(Resource.Id.addGroupTextViewGroupTrainedBy);
            _dateOfTraining = view.FindViewById<TextView>(Resource.Id.addGroupTextViewDateOfTraining);
            _noOfMember = view.FindViewById<EditText>(Resource.Id.addGroupEditTextNoOfMember);
            _trainerType = view.FindViewById<TextView>(Resource.Id.addGroupTextTrainerType);

            //Location Info
            _gpsButton = view.FindViewById<Button>(Resource.Id.locationGpsButton);
            _latitudeEditText = view.FindViewById<EditText>(Resource.Id.locationLatitudeEditText);
            _latitudeFractionEditText = view.FindViewById<EditText>(Resource.Id.locationLatitudeFractionEditText);
            _latitudeNorthRadioButton = view.FindViewById<RadioButton>(Resource.Id.locationLatitudeRadioNorth);
            _latitudeSouthRadioButton = view.FindViewById<RadioButton>(Resource.Id.locationLatitudeRadioSouth);
            _longitudeEditText = view.FindViewById<EditText>(Resource.Id.locationLongitudeEditText);
            _longitudeFractionEditText = view.FindViewById<EditText>(Resource.Id.locationLongitudeFractionEditText);
            _longitudeEastRadioButton = view.FindViewById<RadioButton>(Resource.Id.locationLongitudeRadioEast);
            _longitudeWestRadioButton = view.FindViewById<RadioButton>(Resource.Id.locationLongitudeRadioWest);
            _latitudeRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.locationLatitudeRadioGroup);
            _longitudeRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.locationLongitudeRadioGroup);
            _selectLocationMode = view.FindViewById<RadioGroup>(Resource.Id.selectLocationMode);
            _manualLocationRadioButton = view.FindViewById<RadioButton>(Resource.Id.manualLocationRadioButton);
            _gpsLocationRadioButton = view.FindViewById<RadioButton>(Resource.Id.gpsLocationRadioButton);
            _manualLocationContainer = view.FindViewById(Resource.Id.layoutManualLocationContainer);
            _gpsLocationContainer = view.FindViewById(Resource.Id.layoutGPSLocationContainer);

            _groupNameLabel= view.FindViewById<TextView>(Resource.Id.addGroupTextViewName);
            _groupTrainedByLabel = view.FindViewById<TextView>(Resource.Id.addGroupTextViewGroupTrainedByLabel);
            _dateOfTrainingLabel = view.FindViewById<TextView>(Resource.Id.addGroupTextViewDateOfTrainingLabel);
            _groupMembersLabel = view.FindViewById<TextView>(Resource.Id.addGroupTextViewNoOfMember);
            _latitudeLabel = view.FindViewById<TextView>(Resource.Id.locationLatitudeLabel);
            _longitudeLabel = view.FindViewById<TextView>(Resource.Id.locationLongitudeLabel);
            _latitudeViewFromLocation = view.FindViewById<RelativeLayout>(Resource.Id.locationLatitudeContainer);
            _longitudeViewFromLocation = view.FindViewById<RelativeLayout>(Resource.Id.locationLongitudeContainer);

            _locationLatitudeLabel = view.FindViewById<TextView>(Resource.Id.latitudeLabelFromLocroid);
            _locationLongitudeLabel = view.FindViewById<TextView>(Resource.Id.longitudeLabelFromLocroid);
            _latitudeFromLocation = view.FindViewById<TextView>(Resource.Id.latitudeFromlocroid);
            _longitudeFromLocation = view.FindViewById<TextView>(Resource.Id.longitudeFromLocroid);


            _locationLatitudeLabel.Text = AppResources.Latitude;
            _locationLongitudeLabel.Text = AppResources.Longitude;

            _groupNameLabel.Text = AppResources.GroupName;
            _groupTrainedByLabel.Text = AppResources.GroupTrainedBy;
            _dateOfTrainingLabel.Text = AppResources.DateFirstTrained;
            _groupMembersLabel.Text = AppResources.MembersAtCreation;

            _latitudeLabel.Text = AppResources.Latitude;
            _longitudeLabel.Text = AppResources.Longitude;

            _gpsButton.Text = AppResources.GetLocationViaGps;
            _manualLocationRadioButton.Text = AppResources.Manual;
            _gpsLocationRadioButton.Text = AppResources.Automatic;
            // Clicks
            _groupTrainedBy.Click += GroupTrainedByClick;
            _dateOfTraining.Click += DateOfTrainingOnClick;
            _gpsButton.Click += GetGpsByButtonClick;


            // Bindings are applied before the radio-group handlers below are attached, so the
            // radio buttons checked from the view model during SetBindings do not write the same
            // ids straight back.
            SetBindings();

            // Setting this runs its setter, which re-checks both hemisphere radio buttons from the
            // view model and raises DirectionIsDifferentChanged.
            DirectionIsDifferent = false;
            // Cleared after the bindings and the radio sync, so any changes those steps push into
            // the view model do not mark the form as edited.
            Vm.IsDirty = false;

            // After the view is recreated, a trainer picker still shown under the tag is re-linked
            // here, so selecting a trainer can still dismiss it.
            var dialogFragment = Activity.SupportFragmentManager.FindFragmentByTag(DialogFragmentTag);
            if (dialogFragment != null)
            {
                _dialogFragment = (TrainersFragment) dialogFragment;
            }

            _latitudeRadioGroup.CheckedChange += _latitudeRadioGroup_CheckedChange;
            _longitudeRadioGroup.CheckedChange += _longitudeRadioGroup_CheckedChange;

            _selectLocationMode.CheckedChange += _locationModeChanged;

            return view;
        }

        /// <summary>
        /// Capturing a location is handled by the hosting activity; the fragment only forwards the
        /// button press.
        /// </summary>
        private void GetGpsByButtonClick(object sender, EventArgs e)
        {
            parentActivity.GetLocationViaButton();
        }
        /// <summary>
        /// Bound to the view model's DirectionHasChanged. Any value written, true or false,
        /// re-syncs both radio groups from the view model's direction ids, so the flag serves as a
        /// refresh trigger.
        /// </summary>
        public bool DirectionIsDifferent
        {
            get
            {
                return _directionIsDifferent;
            }
            set
            {
                _directionIsDifferent = value;
                CheckLatitude();
                CheckLongitude();

                DirectionIsDifferentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after each set of DirectionIsDifferent, so listeners run once the radio buttons
        /// are already in sync.
        /// </summary>
        public event EventHandler DirectionIsDifferentChanged;

        /// <summary>
        /// Longitude ids: 0 means west, 1 means east. Any other checked id leaves the view model
        /// unchanged.
        /// </summary>
        private void _longitudeRadioGroup_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if (e.CheckedId == _longitudeWestRadioButton.Id)
            {
                Vm.SelectedLongitudeDirectionId = 0;
            }
            if (e.CheckedId == _longitudeEastRadioButton.Id)
            {
                Vm.SelectedLongitudeDirectionId = 1;
            }
        }

        /// <summary>
        /// Switching to GPS shows the GPS panel and hides the manual fields. Switching to manual
        /// does the reverse and also asks the activity to stop location updates, so a later fix
        /// does not arrive while manual entry is in use.
        /// </summary>
        private void _locationModeChanged(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if(e.CheckedId == _gpsLocationRadioButton.Id)
            {
                _gpsLocationContainer.Visibility = ViewStates.Visible;
                _manualLocationContainer.Visibility = ViewStates.Gone;
                Vm.LocationCaptureMode = LocationCaptureMode.GpsCapture;
            }
            if (e.CheckedId == _manualLocationRadioButton.Id)
            {
                _manualLocationContainer.Visibility = ViewStates.Visible;
                _gpsLocationContainer.Visibility = ViewStates.Gone;
                Vm.LocationCaptureMode = LocationCaptureMode.ManualCapture;
                parentActivity.StopLocation();
            }
        }

        /// <summary>
        /// Latitude id 0 checks south, and any other value checks north. Checking a button fires
        /// the group's CheckedChange, which writes the same id back to the view model.
        /// </summary>
        public void CheckLatitude()
        {
            if (Vm.SelectedLatitudeDirectionId == 0)
            {
                _latitudeSouthRadioButton.Checked = true;
            }
            else
            {
                _latitudeNorthRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Longitude id 0 checks west, and any other value checks east, mirroring CheckLatitude.
        /// </summary>
        public void CheckLongitude()
        {
            if (Vm.SelectedLongitudeDirectionId == 0)
            {
                _longitudeWestRadioButton.Checked = true;
            }
            else
            {
                _longitudeEastRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Latitude ids: 0 means south, 1 means north, matching CheckLatitude and
        /// SetLatitudeCheckBox.
        /// </summary>
        private void _latitudeRadioGroup_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if (e.CheckedId == _latitudeSouthRadioButton.Id)
            {
                Vm.SelectedLatitudeDirectionId = 0;
            }
            if (e.CheckedId == _latitudeNorthRadioButton.Id)
            {
                Vm.SelectedLatitudeDirectionId = 1;
            }
        }

        /// <summary>
        /// When ViewModel is null or of another type, a new AddGroupViewModel is created on every
        /// access, so nothing written through it is kept between calls.
        /// </summary>
        public AddGroupViewModel Vm => ViewModel as AddGroupViewModel ?? new AddGroupViewModel();

        /// <summary>
        /// Write-only target: the getter always returns null. A non-null value is parsed with
        /// Convert.ToDateTime under the current culture and stored as a short date string. A value
        /// that cannot be parsed throws.
        /// </summary>
        public string FormatDate
        {
            get => null;
            set
            {
                if (value == null)
                {
                    return;
                }
                var dateTime = Convert.ToDateTime(value);
                Vm.DateFirstTrained.Value = dateTime.ToString("d");
            }
        }

        private void SetBindings()
        {
            var set = this.CreateBindingSet<FragmentAddGroup, AddGroupViewModel>();

            // Text
            set.Bind(_groupName).To(vm => vm.GroupName.Value);
            set.Bind(_groupTrainedBy).To(vm => vm.SelectedTrainer.Value);
            set.Bind(_dateOfTraining).To(vm => vm.DateFirstTrained.Value);
            set.Bind(_noOfMember).To(vm => vm.MemberAtCreation.Value);
            // The fragment's own TrainerType property is bound to the same source, only so that
            // its setter runs whenever the selected trainer changes.
            set.Bind(this).For(p => p.TrainerType).To(vm => vm.SelectedTrainer.Value);
            set.Bind(this).For(p => p.Navmode).To(vm => vm.Navmode);

            set.Bind(this).For(p => p.ValidationErrors).To(vm => vm.ValidationErrors);

            // Latitude and longitude text go through AbsoluteValueConverter. The hemisphere is
            // held apart in the direction ids set by the radio groups.
            set.Bind(_latitudeEditText).For(t => t.Text).To(vm => vm.GroupLatitude.Value).WithConversion(new AbsoluteValueConverter(),null);
            set.Bind(_longitudeEditText).For(t => t.Text).To(vm => vm.GroupLongitude.Value).WithConversion(new AbsoluteValueConverter(), null);
            set.Bind(_longitudeFractionEditText).For(t => t.Text).To(vm => vm.GroupLongitudeFraction.Value);
            set.Bind(_latitudeFractionEditText).For(t => t.Text).To(vm => vm.GroupLatitudeFraction.Value);
            // These two text views show the group's stored coordinates, and
            // HandleLocationFromParentActivity also writes to them directly.
            set.Bind(_latitudeFromLocation).For(t => t.Text).To(vm => vm.Group.Latitude);
            set.Bind(_longitudeFromLocation).For(t => t.Text).To(vm => vm.Group.Longitude);
            set.Bind(this).For(p => p.DirectionIsDifferent).To(vm => vm.DirectionHasChanged);

            // Apply pushes the current view model values into the views. The radio buttons are
            // then set from the direction ids, because they have no binding of their own.
            set.Apply();
            SetLatitudeCheckBox();
            SetLongitudeCheckBox();
        }

        /// <summary>
        /// Same mapping as CheckLatitude: 0 checks south, and any other value checks north.
        /// </summary>
        private void SetLatitudeCheckBox()
        {
            if (Vm.SelectedLatitudeDirectionId == 0)
            {
                _latitudeSouthRadioButton.Checked = true;
            }
            else
            {
                _latitudeNorthRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Same mapping as CheckLongitude: 0 checks west, and any other value checks east.
        /// </summary>
        private void SetLongitudeCheckBox()
        {
            if (Vm.SelectedLongitudeDirectionId == 0)
            {
                _longitudeWestRadioButton.Checked = true;
            }
            else
            {
                _longitudeEastRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Write-only binding target: the getter returns null. A null list changes nothing on
        /// screen. An empty list hides the label and resets all four inputs to their normal
        /// backgrounds.
        /// </summary>
        public List<Error> ValidationErrors
        {
            get => null;
            set
            {
                errors = string.Empty;

                if (value != null)
                {
                    foreach (var error in value)
                    {
                        // Each message is followed by a newline. For example, errors "A" and "B"
                        // give "A\nB\n", shown in the error label.
                        errors += error.ErrorMessage + "\n";

                        // One error can name several fields, and each matching input gets the
                        // error background. Highlights are cleared only when a later list is
                        // empty.
                        foreach (var field in error.Fields)
                        {
                            if (field.Name == GroupName)
                            {
                                _groupName.SetBackgroundResource(Resource.Drawable.error_main_edittextview_material);
                            }
                            else if (field.Name == SelectedTrainerId)
                            {
                                _groupTrainedBy.SetBackgroundResource(Resource.Drawable.error_main_edittextview_material);
                            }
                            else if (field.Name == DateFirstTrained)
                            {
                                _dateOfTraining.SetBackgroundResource(Resource.Drawable.error_main_edittextview_material);
                            }
                            else if (field.Name == MemberAtCreation)
                            {
                                _noOfMember.SetBackgroundResource(Resource.Drawable.error_main_edittextview_material);
                            }
                        }
                    }

                    if (value.Count > 0)
                    {
                        _errorLabel.Text = errors;
                        _errorLabel.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _errorLabel.Visibility = ViewStates.Gone;
                        _groupName.SetBackgroundResource(Resource.Drawable.edit_text_active);
                        // The trainer field is a tap-to-pick text view, so it resets to the
                        // inactive style rather than the active edit-text style.
                        _groupTrainedBy.SetBackgroundResource(Resource.Drawable.edit_text_inactive);
                        _dateOfTraining.SetBackgroundResource(Resource.Drawable.edit_text_active);
                        _noOfMember.SetBackgroundResource(Resource.Drawable.edit_text_active);
                    }
                }
            }
        }

        /// <summary>
        /// A new picker is created on each tap. Request code 200 and the tag let OnCreateView find
        /// it again after the view is recreated.
        /// </summary>
        private void GroupTrainedByClick(object sender, EventArgs e)
        {
            _dialogFragment = new TrainersFragment();
            _dialogFragment.SetTargetFragment(this, 200);
            _dialogFragment.Show(Activity.SupportFragmentManager, DialogFragmentTag);
        }

        private void DateOfTrainingOnClick(object sender, EventArgs eventArgs)
        {
            // The date-of-training label text is passed to the picker along with this fragment,
            // which receives the chosen date in GetDate.
            ShowDatePicker(this, _dateOfTrainingLabel.Text);
        }

        /// <summary>
        /// Looks up the picker's chosen name among the values of the trainer dictionary and takes
        /// the key of the first match as the selected trainer id. If the name is not in the list,
        /// the dialog is still dismissed but the selection is left unchanged.
        /// </summary>
        public void SelectedTrainerName(string name)
        {
            _dialogFragment.Dismiss();
            if (Vm.TrainerList.ContainsValue(name))
            {
                foreach (var keyValuePair in Vm.TrainerList)
                {
                    if (keyValuePair.Value == name)
                    {
                        _groupTrainedBy.Text = name;
                        Vm.SelectedTrainerId = keyValuePair.Key;
                        SetTrainerType();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the trainer field as filled and shows the trainer type, which the view model
        /// derives for the selected trainer.
        /// </summary>
        private void SetTrainerType()
        {
            _groupTrainedBy.SetBackgroundResource(Resource.Drawable.edit_text_inactive_selected);
            _trainerType.Text = Vm.TrainerType;
            _trainerType.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Backing field for DirectionIsDifferent.
        /// </summary>
        private bool _directionIsDifferent;

        /// <summary>
        /// Replaces the whole DateFirstTrained property with a new instance holding the chosen date
        /// as a short date string, instead of setting the Value of the existing instance.
        /// </summary>
        public void GetDate(DateTime date)
        {
            Vm.DateFirstTrained = new ValidableProperty2<string>(0, null)
            {
                Value = date.ToString("d")
            };
        }

        public void CancelButton()
        {

        }

        /// <summary>
        /// Write-only trigger bound to SelectedTrainer.Value; the incoming value is ignored. When a
        /// trainer id above zero is already set, for example while editing a group, the trainer
        /// type is shown.
        /// </summary>
        public string TrainerType
        {
            get => null;
            set
            {
                if (Vm.SelectedTrainerId > 0)
                {
                    SetTrainerType();
                }
            }
        }

        /// <summary>
        /// The getter always returns Create; only the setter matters. Each set attaches a new
        /// analytics provider and logs which screen opened.
        /// </summary>
        public ViewModelNavType Navmode
        {
            get { return ViewModelNavType.Create; }
            set
            {
                Vm.AnalyticsService.AnalyticsProvider = new AnalyticsProvider(global::Android.App.Application.Context);
                if (value == ViewModelNavType.Edit)
                {
                    Vm.AnalyticsService.AnalyticsProvider.LogEvent("screen_edit_group", null);
                    // In edit mode the trainer cannot be changed, so taps on the field are
                    // disabled and the action bar shows the edit title.
                    _groupTrainedBy.Enabled = false;
                    parentActivity.SupportActionBar.Title = AppResources.EditNewGroup;
                }
                else
                {
                    Vm.AnalyticsService.AnalyticsProvider.LogEvent("screen_add_group", null);
                }
            }
        }

        /// <summary>
        /// Shows no prompt itself; it only raises the view model's ShowCancelPrompt flag.
        /// </summary>
        public void GoBack()
        {
            Vm.ShowCancelPrompt = true;
        }

        /// <summary>
        /// Called by the progress dialog. The dialog is closed first, then the view model handles
        /// the location step and saves the group.
        /// </summary>
        public void SkipLocation()
        {
            CustomProgressDialog.Dismiss();
            Vm.HandleLocationAndSaveGroup();
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws if the fragment is hosted by any activity other than AddGroupView.
            parentActivity = (AddGroupView)Activity;
        }

        /// <summary>
        /// Rounds both coordinates to five decimal places before display, for example 12.3456789
        /// becomes 12.34568. ToString uses the current culture, so the decimal separator can vary
        /// by device.
        /// </summary>
        public void HandleLocationFromParentActivity(Location location)
        {
            var roundedLatitude = Math.Round(location.Latitude, 5);
            var roundedLongitude = Math.Round(location.Longitude, 5);
            _latitudeFromLocation.Text = roundedLatitude.ToString();
            _longitudeFromLocation.Text = roundedLongitude.ToString();
        }
    }
}
