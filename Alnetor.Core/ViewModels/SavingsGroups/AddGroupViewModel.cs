/*
 * Drives the screen that registers a new savings group or edits an existing one, backing each form
 * field with a ValidableProperty2 and writing the result to a SavingsGroup through the savings
 * group service. Init must run first. Its SetEnvironment call loads trainer types and the trainer
 * list synchronously. Init then creates the fields and, in edit mode, fills them from the stored
 * group, which needs both lists. Saving starts in HandleLocationAndSaveGroup, which reads typed
 * coordinates, validates, and then either saves an edit at once or, for a new group, confirms
 * known coordinates, waits on GPS under a timeout, or saves without a location. After a new group
 * is saved, AddGroupResultPrompt offers to add a dataset or returns to the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;
using Alnetor.Core.Config;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.Enums;
using Alnetor.Core.Enums.SavingsGroups;
using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Analytics;
using Alnetor.Core.Services.Location;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.OnBoarding.AppDictionaries;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Trainers;
using TalbeZo.Forms.Attributes;
using TalbeZo.Forms.Validation;
using Alnetor.Core.Services.Validation;
using TalbeZo.Forms.Rules;
using Alnetor.Core.ViewModels.Validation.Validations;
using FieldNames = TalbeZo.Vsla.Validations.VslaValidations.FieldNames;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.OnBoarding;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.UiTemplates.ProgressOverlay;
using Alnetor.Core.DataTransferObjects.Diaog;
using RENNOTIA.Mobile.DatabaseLib;

namespace Alnetor.Core.ViewModels.SavingsGroups
{
    /// <summary>
    /// Properties marked ValidatableField below expose the plain string the validator checks;
    /// ValidateGroup passes this object to Validator.Validate together with the SavingGroup rules.
    /// </summary>
    [ValidatableForm("SavingsGroup")]
    public class AddGroupViewModel : BaseViewModel2, IProgressDialog
    {
        #region Props Tied To Services
        private IUserService userService = Ioc.Resolve<IUserService>();
        private ILoggingService loggingService = Ioc.Resolve<ILoggingService>();
        private ISavingsGroupService savingsGroupService = Ioc.Resolve<ISavingsGroupService>();
        /// <summary>
        /// Passed as the timeInterval of the found-coordinates alert in HandleLocationAndSaveGroup,
        /// whose callback then saves the group.
        /// </summary>
        public int DisplayCordinateTimeInMilliSecond = 5000;
        #endregion

        #region ViewModel PopOver Task handlers
        /// <summary>
        /// These delegates are supplied by the view; SetupGpsProgressDialog and
        /// LocationSearchTimedOut invoke them without a null check, so the view must assign them
        /// before the GPS flow starts.
        /// </summary>
        public Action<string> ActionShowGpsTimedOut { get; set; }
        public Action ActionShowGpsProgressDialog { get; set; }
        public Action ActionHideGpsProgressDialog { get; set; }
        #endregion
        /// <summary>
        /// Per-screen flags keyed by ScreenStateOptions; LocationSearchTimedOut records here that
        /// automatic GPS has stopped.
        /// </summary>
        public Dictionary<ScreenStateOptions, object> ScreenState { get; set; } = new Dictionary<ScreenStateOptions, object>();
        private long DisplayProgressDialogTimeInMilliSecond = 30000;

        /// <summary>
        /// Coordinates captured for the group; Save copies each one into Group only when it is
        /// non-null, otherwise keeping the value the group already holds.
        /// </summary>
        public double? Longitude { get; set; }
        public double? Latitude { get; set; }
        public double? lat { get; set; }
        public double? lng { get; set; }
        public event EventHandler ProgressTextChanged;
        public String ProgressText { get; set; }
        public Boolean ProgressVisible { get; set; }
        [JsonIgnore]
        public Action ProgressHiddenCallback { get; set; }
        [JsonIgnore]
        public ProgressDialogActionHolder ActionHolder { get; set; }

        public override string ModelName { get; set; }

        public AnalyticsService AnalyticsService { get; set; }

        public LocationCaptureMode LocationCaptureMode { get; set; } 


        /// <summary>
        /// AnalyticsService is created here and Save logs through it on both success and failure,
        /// so Start must have run before any save.
        /// </summary>
        public override void Start()
        {
            base.Start();

            AnalyticsService = new AnalyticsService();
        }
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            //Hide any overay that might still be stored in memory
            HideProgressDialog(null);
        }
        #region Props Tied To Services

        private IPlatformFunctionalityService platformService;
        private List<Error> _validationErrors = new List<Error>();
        private FormatingService formatingService = new FormatingService();

        /// <summary>
        /// Resolved on first read and cached in the field. HandleLocationAndSaveGroup reads the
        /// field directly, so it depends on this getter having been read first, which
        /// SetEnvironment does.
        /// </summary>
        public IPlatformFunctionalityService PlatformService
        {
            get
            {
                platformService = platformService ?? Ioc.Resolve<IPlatformFunctionalityService>();

                return platformService;
            }
        }

        #endregion

        public ViewModelNavType Navmode { get; set; }
        public int IdOnServer { get; private set; }

        /// <summary>
        /// Records the navigation mode and server id, then loads trainer types and the trainer list
        /// synchronously so that the later steps of Init can look trainers up.
        /// </summary>
        public void SetEnvironment(
            ViewModelNavType navmode,
            int idOnServer)
        {
            IdOnServer = idOnServer;
            Navmode = navmode;

            timeOut = PlatformService.Platform == Platforms.iOS;
            NotWaitingOnLocation = true;
            // Trainer types must be loaded before SetGroupFormedBy meets a trainer missing from
            // TrainerList, because it matches that trainer's TypeId against this list.
            AsyncHelper.RunSync(GetTrainerType);
            AsyncHelper.RunSync(CacheTrainerListAsync);
        }

        /// <summary>
        /// Order matters. SetEnvironment fills TrainerList and AllTrainersMinusSupervisors, then
        /// the fields are created. Only then can AssignValues write into them and set
        /// SelectedTrainerId, whose setter walks the trainer list. The validation listener is
        /// registered after the edit values are loaded.
        /// </summary>
        public void Init(ViewModelNavType navmode, int idOnServer)
        {
            SetEnvironment(navmode, idOnServer);

            GroupName = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupName
            };
            SelectedTrainer = new ValidableProperty2<string>
            {
                FieldName = FieldNames.SelectedTrainer
            };
            DateFirstTrained = new ValidableProperty2<string>
            {
                FieldName = FieldNames.DateFirstTrained
            };
            MemberAtCreation = new ValidableProperty2<string>
            {
                FieldName = FieldNames.MemberAtCreation
            };
            FullLatitude = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupFullLatitude
            };
            GroupLatitude = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLatitude
            };
            GroupLatitudeFraction = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLatitudeFraction
            };
            GroupLatitudeDirection = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLatitudeDirection
            };
            // Key 0 is the negative hemisphere and key 1 the positive one. GetPositionFromFields
            // negates a coordinate when key 0 is selected, and the direction setters index these
            // dictionaries directly.
            GroupLatitudeDirectionItems = new Dictionary<int, string> { { 0, "S/-" }, { 1, "N/+" } };
            FullLongitude = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupFullLongitude
            };
            GroupLongitude = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLongitude
            };
            GroupLongitudeFraction = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLongitudeFraction
            };
            GroupLongitudeDirection = new ValidableProperty2<string>
            {
                FieldName = FieldNames.GroupLongitudeDirection
            };
            GroupLongitudeDirectionItems = new Dictionary<int, string> { { 0, "W/-" }, { 1, "E/+" } };

            // Only an edit with a non-zero server id loads stored values; a new group keeps empty
            // fields and the lazily created empty Group.
            if (navmode == ViewModelNavType.Edit && idOnServer != 0)
            {
                AsyncHelper.RunSync(() => AssignValues(idOnServer));
            }
            RegisterValidationPropertyChangeListener();
        }

        public Dictionary<int, string> GroupLatitudeDirectionItems { get; set; }
        public Dictionary<int, string> GroupLongitudeDirectionItems { get; set; }

        private int _selectedLatitudeDirectionId;
        /// <summary>
        /// Mirrors the chosen key's text into GroupLatitudeDirection.Value. Only keys 0 and 1
        /// exist, so any other value makes the dictionary indexer throw KeyNotFoundException. Every
        /// write marks DirectionHasChanged, including writes made by PopulateLocationFields while
        /// loading.
        /// </summary>
        [JsonIgnore]
        public int SelectedLatitudeDirectionId
        {
            get { return _selectedLatitudeDirectionId; }
            set
            {
                _selectedLatitudeDirectionId = value;
                GroupLatitudeDirection.Value = GroupLatitudeDirectionItems[_selectedLatitudeDirectionId];
                DirectionHasChanged = true;
                RaisePropertyChanged(() => SelectedLatitudeDirectionId);
            }
        }

        private bool _directionHasChanged;
        /// <summary>
        /// Raised so the view can react whenever either hemisphere selector is written.
        /// </summary>
        public bool DirectionHasChanged
        {
            get { return _directionHasChanged; }
            set
            {
                _directionHasChanged = value;
                RaisePropertyChanged(() => DirectionHasChanged);
            }
        }

        private int _selectedLongitudeDirectionId;
        /// <summary>
        /// Same rules as the latitude selector: key 0 is W/- and makes the longitude negative in
        /// GetPositionFromFields, and any key other than 0 or 1 throws.
        /// </summary>
        [JsonIgnore]
        public int SelectedLongitudeDirectionId
        {
            get { return _selectedLongitudeDirectionId; }
            set
            {
                _selectedLongitudeDirectionId = value;
                GroupLongitudeDirection.Value = GroupLongitudeDirectionItems[_selectedLongitudeDirectionId];
                DirectionHasChanged = true;
                RaisePropertyChanged(() => SelectedLongitudeDirectionId);
            }
        }
        #region Methods
        #region Handle Location
        /// <summary>
        /// Shows the GPS progress dialog and asks the platform to run callBack after
        /// BuildSpecificVars.AndroidLocationTimeout. HandleLocationAndSaveGroup passes
        /// LocationSearchTimedOut, which hides the dialog and, for a new group, saves without
        /// coordinates.
        /// </summary>
        public void SetupGpsProgressDialog(Action callBack)
        {
            ActionShowGpsProgressDialog();
            PlatformService.SetTimeOut(callBack, BuildSpecificVars.AndroidLocationTimeout);
        }
        #endregion

        #region Methods To Change Page State
        /// <summary>
        /// A null assignment is ignored, so the list stays non-null; ValidateGroup refreshes it
        /// from Validator.Errors.
        /// </summary>
        public List<Error> ValidationErrors
        {
            get { return _validationErrors; }
            set
            {
                if (value == null) { return; }
                _validationErrors = value;
                RaisePropertyChanged(() => ValidationErrors);

            }
        }



        /// <summary>
        /// Copies the form into Group and persists it, recording Success or Failed in
        /// DatabaseOperationStatus instead of throwing. Any exception, including a date that
        /// DateTime.Parse rejects, lands in the catch. The finally block sets
        /// ShowGroupSaveResultPrompt, which AddGroupResultPrompt checks afterwards.
        /// </summary>
        private async Task Save()
        {
            try
            {
                if (Navmode == ViewModelNavType.Edit)
                {
                    // An edit reloads the stored group first, so only the fields written below
                    // change. Values held in Longitude and Latitude, which HandleManualLocation
                    // sets, are copied back below and survive the reload.
                    Group = await savingsGroupService.GetGroupById(Group.IdOnServer, DatabaseQueryFlags.NotDeleted);
                }
                Group.GroupName = GroupName.Value;

                int membersAtFormation;
                // A member count that does not parse leaves the previous MembersAtFormation in
                // place rather than failing the save: "12" stores 12, while "abc" keeps the old
                // value.
                if (int.TryParse(MemberAtCreation.Value, out membersAtFormation))
                {
                    Group.MembersAtFormation = membersAtFormation;
                }
                Group.DateFirstTrained = DateTime.Parse(DateFirstTrained.Value);
                Group.Longitude = Longitude ?? Group.Longitude;
                Group.Latitude = Latitude ?? Group.Latitude;

                // Trainer, project and the server id placeholder are set only when the group is
                // created; an edit keeps the trainer already stored.
                if (Navmode == ViewModelNavType.New)
                {
                    Group.GroupFormedById = SelectedTrainerId;
                    Group.TrainerType = TrainerTypeId;
                    SetGroupFormedBy(TrainerList, SelectedTrainerId);
                    Group.ProjectId = userService.UserSession.ProjectId;
                    //we set this to -1, this will be updated after the mobile sync gets the id from the server
                    Group.IdOnServer = -1;
                }
                await savingsGroupService.SaveAsync(Group, false);
                DatabaseOperationStatus = DatabaseOperationStatus.Success;
                AnalyticsService.AnalyticsProvider.LogEvent("save_group_success");
                AnalyticsService.AnalyticsProvider.StopTimer("add_group", "successful");


            }
            catch (Exception e)
            {
                AnalyticsService.AnalyticsProvider.LogEvent("save_group_failed");

                AnalyticsService.AnalyticsProvider.StopTimer("add_group", "failed");
                loggingService.Exception(e);
                DatabaseOperationStatus = DatabaseOperationStatus.Failed;
            }
            finally
            {

                // Only a new group gets the result prompt; an edit reports its outcome from
                // HandleLocationAndSaveGroup instead.
                if (Navmode == ViewModelNavType.New)
                {
                    ShowGroupSaveResultPrompt = true;
                }
                else
                {
                    ShowGroupSaveResultPrompt = false;
                }
            }
        }

        /// <summary>
        /// Resolves the display name of whoever formed the group. Id 0 gives "Migrated", and an id
        /// found in TrainerList takes its cached name. Any other id is fetched from
        /// ITrainersService and matched to a trainer type by TypeId, yielding the trainer's name
        /// and type, or "Unknown" for both when no type matches. The branches read the
        /// SelectedTrainerId property rather than the parameter; the setter stores the field before
        /// calling here, so both hold the same id.
        /// </summary>
        private void SetGroupFormedBy(Dictionary<int, string> trainerList, int selectedTrainerId)
        {
            if (SelectedTrainerId == 0)
            {
                Group.GroupFormedBy = "Migrated";
            }
            else if (TrainerList.ContainsKey(SelectedTrainerId))
            {
                Group.GroupFormedBy = TrainerList[SelectedTrainerId];
            }
            else
            {
                // Runs synchronously, and trainer.TypeId is read without a null check, so this
                // branch needs the service to return a trainer for the id.
                var trainer = AsyncHelper.RunSync(() => Mvx.Resolve<ITrainersService>().GetTrainerById(selectedTrainerId));
                var trainerType = _trainerTypesList.Find(t => t.Id == trainer.TypeId);

                if (trainerType != null)
                {
                    Group.GroupFormedBy = trainer.Name;
                    TrainerType = trainerType.Name;
                }
                else
                {
                    Group.GroupFormedBy = "Unknown";
                    TrainerType = "Unknown";
                }
            }

            // Created on demand so the name can still be mirrored if the trainer setter runs
            // before Init has built the fields.
            if (SelectedTrainer == null)
            {
                SelectedTrainer = new ValidableProperty2<string>();
            }
            SelectedTrainer.Value = Group.GroupFormedBy;
        }

        /// <summary>
        /// Loads the stored group into the form. Setting SelectedTrainerId runs its setter, which
        /// fills the group-formed-by name and the trainer type, so the trainer list must already be
        /// cached. The member count is reformatted with the field's type id and decimals in the
        /// current culture, and the coordinates are split into fields by PopulateLocationFields.
        /// </summary>
        private async Task AssignValues(int idOnServer)
        {
            Group = await Mvx.Resolve<ISavingsGroupService>().GetGroupById(idOnServer, DatabaseQueryFlags.NotDeleted);
            GroupName.Value = Group.GroupName;
            SelectedTrainerId = Group.GroupFormedById;
            DateFirstTrained.Value = GetShortDateWithoutTime(Group.DateFirstTrained);
            MemberAtCreation.Value =
                formatingService.FormatValue(Group.MembersAtFormation.ToString(),
                    MemberAtCreation._fieldTypeId, MemberAtCreation._decimals, CultureInfo.CurrentCulture);
            PopulateLocationFields();
        }

        public string GetShortDateWithoutTime(DateTime datetime)
        {
            return datetime.ToDisplayDateFormat();
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// In edit mode, splits each stored coordinate into integer part, fraction and hemisphere.
        /// The double is turned into text in the current culture and split on the first character
        /// of that culture's decimal separator. For example, a latitude of -1.2345 with a '.'
        /// separator gives direction S/-, GroupLatitude "-1" and fraction "2345";
        /// GetPositionFromFields strips the kept minus sign again. A null or zero coordinate only
        /// resets the direction to S/- or W/-.
        /// </summary>
        public void PopulateLocationFields()
        {
            if (Navmode == ViewModelNavType.Edit)
            {
                if (Group.Latitude != null && Group.Latitude != 0)
                {
                    if (Group.Latitude < 0)
                    {
                        SelectedLatitudeDirectionId = GroupLatitudeDirectionItems.FirstOrDefault(x => x.Value == "S/-").Key;
                    }
                    else
                    {
                        SelectedLatitudeDirectionId = GroupLatitudeDirectionItems.FirstOrDefault(x => x.Value == "N/+").Key;
                    }
                    GroupLatitude.Value = Group.Latitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0])[0];
                }
                else
                {
                    SelectedLatitudeDirectionId = GroupLatitudeDirectionItems.FirstOrDefault(x => x.Value == "S/-").Key;
                }

                if (Group.Latitude != null && Group.Latitude != 0)
                {
                    // A whole-number coordinate such as 36 has no separator, so the fraction field
                    // is left untouched.
                    if (Group.Latitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0]).Count() > 1)
                    {
                        GroupLatitudeFraction.Value = Group.Latitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0])[1];
                    }
                }

                if (Group.Longitude != null && Group.Longitude != 0)
                {
                    if (Group.Longitude < 0)
                    {
                        SelectedLongitudeDirectionId = GroupLongitudeDirectionItems.FirstOrDefault(x => x.Value == "W/-").Key;
                    }
                    else
                    {
                        SelectedLongitudeDirectionId = GroupLongitudeDirectionItems.FirstOrDefault(x => x.Value == "E/+").Key;
                    }
                    GroupLongitude.Value = Group.Longitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0])[0];
                }
                else
                {
                    SelectedLongitudeDirectionId = GroupLongitudeDirectionItems.FirstOrDefault(x => x.Value == "W/-").Key;
                }

                if (Group.Longitude != null && Group.Longitude != 0)
                {
                    if (Group.Longitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0]).Count() > 1)
                    {
                        GroupLongitudeFraction.Value = Group.Longitude.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0])[1];
                    }
                }



            }
        }

        /// <summary>
        /// The validator reads string views such as this one, and each dereferences its
        /// ValidableProperty2, so validation must run after Init has created the fields.
        /// </summary>
        [ValidatableField]
        [JsonIgnore]
        public string ValidableGroupName { get { return GroupName.Value; } }

        private ValidableProperty2<string> _groupName;
        [JsonIgnore]
        public ValidableProperty2<string> GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                OnPropertyChanged("GroupName");
                RaisePropertyChanged(() => GroupName);
            }
        }

        /// <summary>
        /// Trainers offered for selection, ordered by name; filled by CacheTrainerListAsync and
        /// walked by the SelectedTrainerId setter.
        /// </summary>
        public List<Trainer> AllTrainersMinusSupervisors { get; set; }

        public bool TrainerListExists { get; private set; }

        /// <summary>
        /// Rebuilds TrainerList from the trainers service. Null entries are dropped and logged.
        /// Trainers with JobTitleId 1 are left out unless they are the currently selected trainer,
        /// and the rest are sorted by name. A null result, or any exception while filtering, leaves
        /// an empty list, so TrainerListExists then reads false.
        /// </summary>
        private async Task CacheTrainerListAsync()
        {
            TrainerList = new Dictionary<int, string>();
            var trainerList = await Mvx.Resolve<ITrainersService>().GetAllTrainersByProjectAndUserId(Navmode == ViewModelNavType.New);

            if (trainerList == null)
            {
                AllTrainersMinusSupervisors = new List<Trainer>();
            }
            else
            {
                try
                {
                    var nonNullTrainers = new List<Trainer>();
                    foreach (var trainer in trainerList)
                    {
                        if (trainer != null)
                        {
                            nonNullTrainers.Add(trainer);
                        }
                        else
                        {
                            Logger.Exception(new Exception("A Trainer object instance was still null, that should not have happened."));
                        }
                    }

                    AllTrainersMinusSupervisors = nonNullTrainers.Where(a => a.JobTitleId != 1 || a.IdOnServer == SelectedTrainerId).OrderBy(trainer => trainer.Name).ToList();
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                    AllTrainersMinusSupervisors = new List<Trainer>();
                }
            }

            foreach (var trainer in AllTrainersMinusSupervisors)
            {
                // Dictionary.Add throws on a repeated key, so two trainers sharing an IdOnServer
                // stop this loop with an exception.
                TrainerList.Add(trainer.IdOnServer, trainer.Name);
            }
            RaisePropertyChanged(() => TrainerList);
            TrainerListExists = TrainerList.Count > 0;
            RaisePropertyChanged(() => TrainerListExists);
        }

        private Dictionary<int, string> _trainerList;
        public Dictionary<int, string> TrainerList
        {
            get { return _trainerList; }
            set { _trainerList = value; RaisePropertyChanged(() => TrainerList); }
        }
        private bool _showTrainerSelectionUi;
        /// <summary>
        /// Works as a one-shot signal. The value is raised to listeners and the field is then reset
        /// to false, so the getter reads false afterwards and ToggleTrainerListUi always writes
        /// true.
        /// </summary>
        public bool ShowTrainerSelectionUi
        {
            get { return _showTrainerSelectionUi; }
            set
            {
                _showTrainerSelectionUi = value;
                RaisePropertyChanged(() => ShowTrainerSelectionUi);
                _showTrainerSelectionUi = false;
            }
        }
        private MvxCommand _toggleTrainerListUi;
        [JsonIgnore]
        public MvxCommand ToggleTrainerListUi
        {
            get
            {
                this._toggleTrainerListUi = this._toggleTrainerListUi ?? new MvxCommand(() =>
                {
                    ShowTrainerSelectionUi = !ShowTrainerSelectionUi;
                });
                return this._toggleTrainerListUi;
            }
        }

        private int _selectedTrainerId;
        private ValidableProperty2<string> _selectedTrainer;
        /// <summary>
        /// The validator sees the trainer id as text rather than the name. A migrated group's id 0
        /// becomes "0", which ValidateGroup lets pass by lowering the rule's minimum.
        /// </summary>
        [ValidatableField]
        [JsonIgnore]
        public string ValidableSelectedTrainer { get { return SelectedTrainerId.ToString(); } }
        [JsonIgnore]
        public ValidableProperty2<string> SelectedTrainer
        {
            get { return _selectedTrainer; }
            set { _selectedTrainer = value; OnPropertyChanged("SelectedTrainer"); RaisePropertyChanged(() => SelectedTrainer); }
        }

        private bool _showDatePickerUi;

        /// <summary>
        /// Same one-shot pattern as ShowTrainerSelectionUi: ToggleDatePickerUi always writes true,
        /// and the field falls back to false once the change is raised.
        /// </summary>
        public bool ShowDatePickerUi
        {
            get { return _showDatePickerUi; }
            set
            {
                _showDatePickerUi = value;
                RaisePropertyChanged(() => ShowDatePickerUi);
                _showDatePickerUi = false;
            }
        }
        private MvxCommand _toggleDatePickerUi;
        [JsonIgnore]
        public MvxCommand ToggleDatePickerUi
        {
            get
            {
                this._toggleDatePickerUi = this._toggleDatePickerUi ?? new MvxCommand(() =>
                {
                    ShowDatePickerUi = !ShowDatePickerUi;
                });
                return this._toggleDatePickerUi;
            }
        }

        private ValidableProperty2<string> _dateFirstTrained;
        [ValidatableField]
        [JsonIgnore]
        public string ValidableDateFirstTrained { get { return DateFirstTrained.Value; } }
        /// <summary>
        /// A null assignment is ignored, so once Init has created the field it stays non-null; Save
        /// parses its Value with DateTime.Parse.
        /// </summary>
        [JsonIgnore]
        public ValidableProperty2<string> DateFirstTrained
        {
            get { return _dateFirstTrained; }
            set
            {
                if (value == null) return;

                _dateFirstTrained = value;
                RaisePropertyChanged(() => DateFirstTrained);
            }
        }

        private ValidableProperty2<string> _memberAtCreation;
        [JsonIgnore]
        public ValidableProperty2<string> MemberAtCreation
        {
            get { return _memberAtCreation; }
            set
            {
                _memberAtCreation = value;
                OnPropertyChanged("MemberAtCreation");
                RaisePropertyChanged(() => MemberAtCreation);
            }
        }

        [ValidatableField]
        [JsonIgnore]
        public string ValidableMemberAtCreation { get { return MemberAtCreation.Value; } }

        /// <summary>
        /// Written by HandleManualLocation with the combined coordinate as text, alongside the
        /// split integer, fraction and direction fields it was built from.
        /// </summary>
        private ValidableProperty2<string> _fullLatitude;
        [JsonIgnore]
        public ValidableProperty2<string> FullLatitude
        {
            get { return _fullLatitude; }
            set
            {
                _fullLatitude = value;
                OnPropertyChanged("FullLatitude");
                RaisePropertyChanged(() => FullLatitude);
            }
        }
        private ValidableProperty2<string> _fullLongitude;
        [JsonIgnore]
        public ValidableProperty2<string> FullLongitude
        {
            get { return _fullLongitude; }
            set
            {
                _fullLongitude = value;
                OnPropertyChanged("FullLongitude");
                RaisePropertyChanged(() => FullLongitude);
            }
        }

        /// <summary>
        /// Integer part of the latitude as typed or loaded. A minus sign here is ignored, because
        /// the hemisphere comes from SelectedLatitudeDirectionId.
        /// </summary>
        private ValidableProperty2<string> _groupLatitude;
        public ValidableProperty2<string> GroupLatitude
        {
            get { return _groupLatitude; }
            set
            {
                _groupLatitude = value;
                OnPropertyChanged("GroupLatitude");
                RaisePropertyChanged(() => GroupLatitude);
            }
        }
        /// <summary>
        /// Digits after the decimal point; GetPositionFromFields joins them to the integer part
        /// with '.' and parses the result in the invariant culture.
        /// </summary>
        private ValidableProperty2<string> _groupLatitudeFraction;
        public ValidableProperty2<string> GroupLatitudeFraction
        {
            get { return _groupLatitudeFraction; }
            set
            {
                _groupLatitudeFraction = value;
                OnPropertyChanged("GroupLatitudeFraction");
                RaisePropertyChanged(() => GroupLatitudeFraction);
            }
        }
        private ValidableProperty2<string> _groupLongitude;
        public ValidableProperty2<string> GroupLongitude
        {
            get { return _groupLongitude; }
            set
            {
                _groupLongitude = value;
                OnPropertyChanged("GroupLongitude");
                RaisePropertyChanged(() => GroupLongitude);
            }
        }
        private ValidableProperty2<string> _groupLongitudeFraction;
        public ValidableProperty2<string> GroupLongitudeFraction
        {
            get { return _groupLongitudeFraction; }
            set
            {
                _groupLongitudeFraction = value;
                OnPropertyChanged("GroupLongitudeFraction");
                RaisePropertyChanged(() => GroupLongitudeFraction);
            }
        }

        /// <summary>
        /// Holds the text of the selected hemisphere, such as "N/+", written by the
        /// SelectedLatitudeDirectionId setter.
        /// </summary>
        private ValidableProperty2<string> _groupLatitudeDirection;
        public ValidableProperty2<string> GroupLatitudeDirection
        {
            get { return _groupLatitudeDirection; }
            set
            {
                _groupLatitudeDirection = value;
                OnPropertyChanged("GroupLatitudeDirection");
                RaisePropertyChanged(() => GroupLatitudeDirection);
            }
        }

        private ValidableProperty2<string> _groupLongitudeDirection;
        public ValidableProperty2<string> GroupLongitudeDirection
        {
            get { return _groupLongitudeDirection; }
            set
            {
                _groupLongitudeDirection = value;
                OnPropertyChanged("GroupLongitudeDirection");
                RaisePropertyChanged(() => GroupLongitudeDirection);
            }
        }

        /// <summary>
        /// Alerts go through the CoreDialogs implementation. If the dialogs object is another type,
        /// the as-cast yields null, so no alert appears and no callback runs.
        /// </summary>
        public void ShowAlert(string title, string text, string[] buttons, Action<int> buttonClickedCallback, long timeInterval = 0)
        {
            var core = this.CoreDialogs as CoreDialogs;
            core?.Alert(title, text, buttons, buttonClickedCallback, timeInterval);
        }

        private bool _showCancelPrompt = false;

        /// <summary>
        /// Writing true acts as the cancel request. With unsaved changes (HasChanged and IsDirty) a
        /// discard-or-keep alert is shown; otherwise the screen closes at once. Writing false only
        /// clears the flag.
        /// </summary>
        public bool ShowCancelPrompt
        {
            get { return _showCancelPrompt; }
            set
            {
                this._showCancelPrompt = value;
                if (value == true)
                {
                    if (HasChanged && IsDirty)
                    {
                        //trigger an Alert()
                        AddEditGroupCancelPrompt();
                    }
                    else
                    {
                        //close
                        Close(this);
                    }
                }

            }
        }

        /// <summary>
        /// The wording differs between creating and editing, but in both modes button 0 is the
        /// discard choice.
        /// </summary>
        private void AddEditGroupCancelPrompt()
        {
            //do the alert
            var title = string.Empty;
            var text = AppResources.CancelSaveConfirmationText;
            var button1 = AppResources.CancelSaveDataDiscardButton;
            var button2 = AppResources.CancelSaveDataKeepDataButton;

            if (Navmode == ViewModelNavType.Edit)
            {
                text = AppResources.CancelEditConfirmationText;
                button1 = AppResources.CancelEditDataDiscardButton;
                button2 = AppResources.CancelEditDataKeepDataButton;
            }

            ShowAlert(title, text, new[] { button1, button2 }, AddEditGroupCancelCallback);

        }

        /// <summary>
        /// The flag is cleared first so that a later cancel request runs again. Button 0 discards
        /// by closing; any other button keeps the user on the form.
        /// </summary>
        private void AddEditGroupCancelCallback(int button)
        {
            ShowCancelPrompt = false;

            switch (button)
            {
                case 0: //cancel
                    Close(this);
                    break;
            }

        }

        /// <summary>
        /// Set in Save's finally block: true after saving a new group, false after an edit.
        /// </summary>
        public bool ShowGroupSaveResultPrompt { get; set; }

        public bool SuppressDismissableAlert { get; set; }

        /// <summary>
        /// Does nothing unless the last Save was for a new group. On success it offers to add a
        /// dataset, with the group name filled into the message. On failure it shows the error
        /// alert only when the validator holds no errors, and it passes no callback for that
        /// alert's buttons.
        /// </summary>
        public void AddGroupResultPrompt()
        {
            if (ShowGroupSaveResultPrompt == false) return;

            if (DatabaseOperationStatus == DatabaseOperationStatus.Success)
            {
                //show add data prompt
                string text = AppResources.SaveGroupSuccessText;
                ShowAlert(string.Empty, string.Format(text, GroupName.Value), new[] { AppResources.SaveGroupDonotAddDaset, AppResources.SaveGroupAddDataset }, AddDatasetAfterSaveCallback);
            }
            else
            {
                if (Validator.Errors.Count == 0)
                {
                    ShowAlert("", string.Format(AppResources.SaveGroupFailedText, GroupName.Value, Group.GroupNo), new[] { AppResources.Cancel, AppResources.TryAgain }, null);
                }
            }
        }

        public DatabaseOperationStatus DatabaseOperationStatus { get; set; }

        /// <summary>
        /// The button index is ignored: both the coordinates alert and the direct calls with 0 lead
        /// to a synchronous save followed by the result prompt.
        /// </summary>
        private void AddGroupCallback(int button)
        {
            //do the save here
            AsyncHelper.RunSync(Save);
            AddGroupResultPrompt();
        }

        /// <summary>
        /// Replaces the top view with the dashboard rather than stacking it on this screen.
        /// </summary>
        void GoToDashboard()
        {
            ShowViewModel<DashboardViewModel>(null, new MvxBundle(new Dictionary<string, string> { { "NavigationMode", NavigationMode.ReplaceTopView.ToString() } }));
        }

        /// <summary>
        /// Button 0 is the do-not-add choice. Any other index opens a new dataset for this group,
        /// tagged as coming from registration or from add/edit depending on the mode, and then
        /// closes this screen.
        /// </summary>
        private void AddDatasetAfterSaveCallback(int button)
        {
            //User Pressed Do not add
            if (button == 0)
            {
                GoToDashboard();
                return;
            }

            this.ShowViewModel<DatasetViewModel>(new DatasetViewModel.NavParams(ViewModelNavType.New, Group.IdOnServer, 0, 0, Navmode == ViewModelNavType.New ? NavFromModel.GroupRegistration : NavFromModel.AddEditGroup), new MvxBundle(new Dictionary<string, string> { { "NavigationMode", "" } }));
            //kill this view
            Close(this);
        }

        private ValidState _validState;

        public ValidState ValidState
        {
            get { return _validState; }
            set
            {
                _validState = value;
                RaisePropertyChanged(() => ValidState);
            }
        }

        #region Savings Group

        private SavingsGroup _savingsGroups;

        /// <summary>
        /// An empty group is created on first read, so the getter never returns null; AssignValues
        /// and Save replace it with the stored group.
        /// </summary>
        public SavingsGroup Group
        {
            get
            {
                _savingsGroups = _savingsGroups ?? new SavingsGroup();
                return _savingsGroups;
            }
            set { _savingsGroups = value; }
        }
        #endregion

        #region Setup Group Formed By
        /// <summary>
        /// Storing the id first updates the group-formed-by name. It then finds the trainer in
        /// AllTrainersMinusSupervisors to set the trainer type text and TrainerTypeId: a trainer
        /// whose static role is "Village Agent" shows its VaType, and others show TrainerRole. If
        /// the matching trainer has no Extras, the loop stops and both type values keep what they
        /// held. The selection UI signal is cleared afterwards.
        /// </summary>
        [JsonIgnore]
        public int SelectedTrainerId
        {
            get { return _selectedTrainerId; }
            set
            {
                _selectedTrainerId = value;
                SetGroupFormedBy(TrainerList, value);

                foreach (var trainer in AllTrainersMinusSupervisors)
                {
                    if (trainer.IdOnServer == value)
                    {
                        if (trainer.Extras == null)
                        {
                            break;
                        }
                        if (trainer.Extras.TrainerRoleStaticName == "Village Agent")
                        {
                            TrainerType = trainer.Extras.VaType;
                        }
                        else
                        {
                            TrainerType = trainer.Extras.TrainerRole;
                        }
                        TrainerTypeId = trainer.TypeId;
                        break;
                    }
                }

                ShowTrainerSelectionUi = false;
                RaisePropertyChanged(() => SelectedTrainerId);
            }
        }

        int TrainerTypeId { get; set; }

        /// <summary>
        /// Builds a resource key from the raw type and shows the localized text when a resource
        /// exists, otherwise the raw value. For example "village-agent" becomes "village agent" and
        /// then the key "VillageAgent". A null value throws at Replace.
        /// </summary>
        public string TrainerType
        {
            get { return _trainerType; }
            set
            {
                string resourceKey = ToTitleCase(value.Replace("-", " "));
                string resource = AppResources.ResourceManager.GetString(resourceKey);
                _trainerType = resource ?? value;
                RaisePropertyChanged(() => TrainerType);
            }
        }

        /// <summary>
        /// Joins the words with no separator, upper-casing only the first letter of each and
        /// leaving the rest as is. Empty pieces from repeated spaces or hyphens are skipped, so
        /// "field  officer" gives "FieldOfficer".
        /// </summary>
        private string ToTitleCase(string value)
        {
            var values = value.Replace("-", " ").Split(' ');

            var result = "";

            foreach (string val in values)
            {
                if (val.Length == 0)
                {
                    continue;
                }

                var valWithoutFirstLetter = val.Substring(0, 1);

                result += valWithoutFirstLetter.ToUpper() + val.Substring(1);
            }

            return result;
        }

        private List<TrainerType> _trainerTypesList { get; set; }
        private string _trainerType;
        bool timeOut;
        public bool _skipLocation;
        public bool _userSaved = false;
        private bool _waitingOnLocation;
        private bool _canNowValidateGroup;
        public bool hasExplicitPermission = true;

        /// <summary>
        /// The list is made non-null before the fetch, so SetGroupFormedBy can search it even when
        /// the service fails or returns null; a failure is logged and the previous list is kept.
        /// </summary>
        public async Task GetTrainerType()
        {
            try
            {
                _trainerTypesList = _trainerTypesList ?? new List<TrainerType>();
                var trainerTypeList = await Mvx.Resolve<IAppDictionariesService>().GetDictionaryAsync<TrainerType>();

                if (trainerTypeList != null)
                {
                    _trainerTypesList = trainerTypeList;
                }
            }
            catch (Exception e)
            {
                loggingService.Error(e);
            }
        }

        #endregion

        #region Location Validations

        /// <summary>
        /// For a migrated group the trainer rule is relaxed so that id 0 passes. SavingGroup builds
        /// new rules on each read, so the change applies to this validation only.
        /// </summary>
        public bool ValidateGroup()
        {
            var rules = Mvx.Resolve<IValidationService>().SavingGroup;
            if (Group.GroupFormedBy == "Migrated")
            {
                // Single throws unless exactly one rule is named ValidableSelectedTrainer, so the
                // rule set has to keep that name in step with the property.
                var f = rules.FieldRules.Where(fr => fr.FieldName == "ValidableSelectedTrainer").Single();
                f.Required.Value = false;
                f.Min.Value = "0";
            }
            var result = Validator.Validate(this, rules);
            // Copies the validator's errors so that bindings on ValidationErrors highlight the
            // failing fields.
            ValidationErrors = Validator.Errors;

            return result;
        }
        #endregion

        /// <summary>
        /// Rounds to at most five decimals by formatting with "###.#####" in the invariant culture
        /// and parsing back: 36.821987 becomes 36.82199.
        /// </summary>
        private double FormatToFiveDigits(double longitude)
        {
            return double.Parse(longitude.ToString("###.#####", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        #region LocationTimer
        /// <summary>
        /// Offers to open the location settings; the callback receives the pressed index, 0 for Yes
        /// and 1 for No.
        /// </summary>
        public void SwitchLocationOn(Action<int> showLocationSettings)
        {
            ShowAlert("", AppResources.SwitchLocation, new[] { AppResources.Yes, AppResources.No }, showLocationSettings);
        }
        [JsonIgnore]
        public ILocationHelper LocationHelper { get; set; }
        #endregion

        /// <summary>
        /// Message for the edit confirmation, with the group name filled into the resource's
        /// placeholder.
        /// </summary>
        public string GroupChangedSuccessfully
        {
            get
            {
                return string.Format(AppResources.GroupChangedSave, GroupName.Value);
            }
        }

        /// <summary>
        /// Callback for the edit confirmation alert; the button index is ignored and the screen
        /// closes.
        /// </summary>
        public void GoToGroupList(int i)
        {
            Close(this);
        }
        #region INPC FIELDS

        /// <summary>
        /// True while no GPS fix is awaited. HandleLocationAndSaveGroup sets it false when it
        /// starts the GPS progress dialog and true when the coordinates are already known.
        /// </summary>
        public bool NotWaitingOnLocation
        {
            get { return _waitingOnLocation; }
            set
            {
                _waitingOnLocation = value;
                RaisePropertyChanged(() => NotWaitingOnLocation);
            }
        }

        /// <summary>
        /// Timer callback from SetupGpsProgressDialog. Setting _skipLocation makes later save
        /// attempts skip the GPS wait. A new group is saved straight away without coordinates,
        /// while an edit only sees the timeout message.
        /// </summary>
        public void LocationSearchTimedOut()
        {
            ScreenState[ScreenStateOptions.AutoGPSStarted] = false;
            _skipLocation = true;
            ActionHideGpsProgressDialog();
            ActionShowGpsTimedOut(AppResources.GPSFailedTimeout);
            if (Navmode == ViewModelNavType.New)
            {
                AddGroupCallback(0);
            }
        }

        private bool RetryEditLocation { get; set; }

        public enum ScreenStateOptions
        {
            OpenedDeviceLocationSettings,
            AutoGPSStarted,
            TrainersReloaded
        }
        #endregion

        /// <summary>
        /// Writing any value, true or false, runs ValidateGroup, so the view can trigger validation
        /// and error highlighting through a binding.
        /// </summary>
        [JsonIgnore]
        public bool CanNowValidateGroup
        {
            get { return _canNowValidateGroup; }
            set
            {
                _canNowValidateGroup = value;
                ValidateGroup();

                RaisePropertyChanged(() => CanNowValidateGroup);
            }
        }

        /// <summary>
        /// Entry point for saving. On iOS or in manual capture mode the typed coordinates are read
        /// first, so that validation and the save see them. A new group then takes one of three
        /// paths. Known coordinates are shown for DisplayCordinateTimeInMilliSecond before
        /// AddGroupCallback saves. After a GPS timeout, or without explicit permission, it saves
        /// without coordinates. Otherwise the GPS progress dialog starts and saving waits for a
        /// location or the timeout.
        /// </summary>
        public void HandleLocationAndSaveGroup()
        {
            if (platformService.Platform == Platforms.iOS || LocationCaptureMode == LocationCaptureMode.Manual)
            {
                HandleManualLocation();
            }
            //process our location information before we save the SG
            if (ValidateGroup() == false)
            {
                //we run it here so that the field textBoxed will highlight with the 
                //correct validation error
                return;
            }

            // An edit saves at once and, when the save succeeds, shows a five-second confirmation
            // that closes the screen.
            // It never waits on GPS and never offers the add-dataset prompt.
            if (Navmode == ViewModelNavType.Edit)
            {
                AsyncHelper.RunSync(save);
                if (DatabaseOperationStatus == DatabaseOperationStatus.Failed)
                {
                    ShowAlert("", string.Format(AppResources.SaveGroupFailedText, GroupName.Value, Group.GroupNo), new[] { AppResources.Cancel, AppResources.TryAgain }, null);
                    return;
                }
                ShowAlert(null, GroupChangedSuccessfully, null, GoToGroupList, 5000);
                return;
            }

            _userSaved = true;
            // A confirmation listing both coordinates is shown unless either coordinate equals 0;
            // its callback performs the save.
            if (Group == null || (Group.Latitude != 0 && Group.Longitude != 0))
            {
                NotWaitingOnLocation = true;
                ShowAlert(AppResources.LocationFound, AppResources.Latitude + "  \t\t\t" + Group.Latitude + "\n\n" + AppResources.Longitude + " \t\t\t" + Group.Longitude, null, AddGroupCallback, DisplayCordinateTimeInMilliSecond);
            }
            else
            {
                if (_skipLocation)
                {
                    AddGroupCallback(0);
                    return;
                }
                if (hasExplicitPermission)
                {
                    NotWaitingOnLocation = false;
                    RetryEditLocation = false;
                    SetupGpsProgressDialog(LocationSearchTimedOut);
                }
                else
                {
                    AddGroupCallback(0);
                }
            }

            // Local wrapper that lets AsyncHelper.RunSync run Save on the edit path.
            async Task save()
            {

                await this.Save();
            }

        }

        /// <summary>
        /// Copies the typed coordinates into the view model, the group and the full-text fields
        /// together. When the fields cannot form a position, nothing changes and any earlier
        /// coordinates stay.
        /// </summary>
        void HandleManualLocation()
        {
            var location = GetPositionFromFields();

            if (location == null)
            {
                return;
            }

            Longitude = location.Longitude;
            Group.Longitude = location.Longitude;
            FullLongitude.Value = location.Longitude.ToString();

            Latitude = location.Latitude;
            Group.Latitude = location.Latitude;
            FullLatitude.Value = location.Latitude.ToString();
        }
        //Returns a position model based on the lat/longitude fields 
        //set by the user
        private Position GetPositionFromFields()
        {
            
            // Both integer fields must be non-empty. Minus signs are stripped because the
            // hemisphere selectors set the sign: integer "12", fraction "345" and latitude key 0
            // give -12.345, while "-36" with fraction "8" and longitude key 1 give 36.8. An
            // integer field holding only "-" with an empty fraction returns null.
            if (!string.IsNullOrEmpty(GroupLatitude.Value) && !string.IsNullOrEmpty(GroupLongitude.Value))
            {
                Position position = new Position();

                var backendLat = GroupLatitude.Value.Replace("-", "");
                if (string.IsNullOrEmpty(backendLat) && string.IsNullOrEmpty(GroupLatitudeFraction.Value))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(GroupLatitudeFraction.Value))
                {
                    // Without a fraction, the integer text is parsed in the current culture; with
                    // one, the parts are joined with '.' and parsed in the invariant culture.
                    position.Latitude = Double.Parse(backendLat);
                }
                else
                {
                    var latCombined = $"{backendLat}.{GroupLatitudeFraction.Value}";
                    position.Latitude = Double.Parse(latCombined, CultureInfo.InvariantCulture);
                }

                var backendLong = GroupLongitude.Value.Replace("-", "");
                if (string.IsNullOrEmpty(backendLong) && string.IsNullOrEmpty(GroupLongitudeFraction.Value))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(GroupLongitudeFraction.Value))
                {
                    position.Longitude = Double.Parse(backendLong);
                }
                else
                {
                    var longCombined = $"{backendLong}.{GroupLongitudeFraction.Value}";
                    position.Longitude = Double.Parse(longCombined, CultureInfo.InvariantCulture);
                }

                if (SelectedLatitudeDirectionId == 0)
                {
                    position.Latitude = position.Latitude * -1;
                }

                if (SelectedLongitudeDirectionId == 0)
                {
                    position.Longitude = position.Longitude * -1;
                }

                return position;
            }

            return null;
        }

        #endregion
    }
}
