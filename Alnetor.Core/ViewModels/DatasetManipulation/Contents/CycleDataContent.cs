/*
 * Drives a form for creating or editing one savings-group cycle record and turns its text inputs
 * back into a Cycle object. AsssignValues must run first: a null argument creates an empty Cycle
 * in New mode, while an existing Cycle switches to Edit mode and copies its values into the
 * validable fields. In New mode, the first read of LatestCycle fetches the group's latest cycle
 * synchronously and prefills the fields from it. The user then edits the Vbtf text fields and
 * picks a status and a trainer, whose ids are mirrored into display text. GetData parses
 * everything back into the same Cycle instance. The [ValidatableField] properties expose the
 * current values to the validation framework.
 */
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using MvvmCross.Core.ViewModels;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Enums;
using Alnetor.Core.Extensions;
using Alnetor.Core.Helpers;
using Alnetor.Core.Services;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Services.Trainers;
using Alnetor.Core.ViewModels.Validation.Validations;
using FieldNames = TalbeZo.Vsla.Validations.VslaValidations.FieldNames;
using TalbeZo.Forms.Attributes;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents
{
    [ValidatableForm("Cycle Data")]
    public sealed class CycleDataContent : DatasetViewModelContentBase
    {

        #region Fields
        
        private string _modelName;
       
        /// <summary>
        /// Only confirmCycleData sets this, and it sets it to true.
        /// </summary>
        private bool _cycleDataConfirmed;

        /// <summary>
        /// Null until AsssignValues runs. confirmCycleData, OnCommandEnableInputs and GetData all
        /// write into it, so calling them earlier dereferences null.
        /// </summary>
        private Cycle _cycle;

        private Dictionary<int, string> _allTrainerList;

        private Dictionary<int, string> _elligibleMonitoredByList;

        private Dictionary<int, string> _groupStatusList;

        /// <summary>
        /// -1 means nothing is selected; ResetCycleValues sets this value.
        /// </summary>
        private int _selectedGroupStatusId;

        private int _selectedTrainerId;
        
        private MvxCommand _commandConfirmCycleData;

        /// <summary>
        /// Cache behind LatestCycle. While it is null, every read of LatestCycle calls the service
        /// again.
        /// </summary>
        private ICycle _latestCycle;

        private MvxCommand _commandEnableInputs;

        /// <summary>
        /// InputsEnabled only returns this when a latest cycle exists and Mode is not Edit.
        /// </summary>
        private bool _inputsEnabled;
        
        private ValidableProperty2<string> _vbtfDataGroupName;
        
        private ValidableProperty2<string> _vbtfCycleNumber;

        private ValidableProperty2<string> _vbtfDateStart;

        private ValidableProperty2<string> _vbtfGroupStatus;

        private ValidableProperty2<string> _vbtfMonitoredBy;

        private ValidableProperty2<string> _vbtfMembersCount;

        private ValidableProperty2<string> _vbtfSavingsReinvested;

        private ValidableProperty2<string> _vbtfProperty;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Holds the eight fields in form order; it is rebuilt each time InitializeValidableFields
        /// runs.
        /// </summary>
        public List<ValidableProperty2<string>> Fields { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="CycleDataContent"/> class.
        /// </summary>
        public CycleDataContent()
        {
            // The fields are created before the listener is registered, so the Vbtf properties
            // already hold instances at that point.
            InitializeValidableFields ();
            RegisterValidationPropertyChangeListener();
        }

        /// <summary>
        /// Holds the enum's default value until AsssignValues sets New or Edit.
        /// </summary>
        private ViewModelNavType Mode { get; set; }
        #endregion

        #region Methods
    
        #region ModelName

        public override string ModelName
        {
            set
            {
                _modelName = value;
                RaisePropertyChanged(() => ModelName);
            }
            get
            {
                return _modelName;
            }
        }
        
        #endregion
        
        #region InitializeValidableFields
        
        /// <summary>
        /// Initializes the validable fields.
        /// </summary>
        public override void InitializeValidableFields()
        {
            // This field's value is written only as a side effect of reading GroupNameAndNumber.
            VbtfDataGroupName = new ValidableProperty2<string>(ValidationType.Default, null) { FieldName = FieldNames.GroupName };
            VbtfCycleNumber = new ValidableProperty2<string>(ValidationType.Default, null) { FieldName = FieldNames.CycleNumber };
            VbtfDateStart = new ValidableProperty2<string>(ValidationType.Default, null) { FieldName = FieldNames.DateStart };
            // Lets the start-date validation look up the group's first-training date under the
            // DateFirstTrained key, through GetCompareFieldValue.
            VbtfDateStart.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>> { { FieldNames.DateFirstTrained, GetCompareFieldValue } };
            VbtfGroupStatus = new ValidableProperty2<string>(ValidationType.Default, null) { FieldName = FieldNames.GroupStatus };
            VbtfMonitoredBy = new ValidableProperty2<string>(ValidationType.Default, null) { FieldName = FieldNames.MonitoredBy };
            VbtfMembersCount = new ValidableProperty2<string>(ValidationType.Default, null) {FieldName = FieldNames.MembersCount};
            // Only the two money fields use Amount validation; the other six use Default.
            VbtfSavingsReinvested = new ValidableProperty2<string>(ValidationType.Amount, null) { FieldName = FieldNames.SavingsReinvested };
            VbtfProperty = new ValidableProperty2<string>(ValidationType.Amount, null) { FieldName = FieldNames.Property };

            Fields = new List<ValidableProperty2<string>>()
            {
                VbtfDataGroupName,
                VbtfCycleNumber,
                VbtfDateStart,
                VbtfGroupStatus,
                VbtfMonitoredBy,
                VbtfMembersCount,
                VbtfSavingsReinvested,
                VbtfProperty

            };
        }

        /// <summary>
        /// Returns DateFirstTrained formatted as MM/dd/yyyy for the DateFirstTrained key and null
        /// for any other name. The "/" in a custom format string is replaced by the current
        /// culture's date separator.
        /// </summary>
        private object GetCompareFieldValue(string fieldName)
        {
            object result = null;

            if (fieldName == FieldNames.DateFirstTrained)
            {
                result = SavingsGroup.DateFirstTrained.ToString("MM/dd/yyyy");
            }

            return result;
        }


        #endregion

        #region CycleDataConfirmed

        public bool CycleDataConfirmed {
            get { return _cycleDataConfirmed; }
            set
            {
                _cycleDataConfirmed = value;
                RaisePropertyChanged(() => CycleDataConfirmed);
            }
        }
        #endregion

        #region CommandConfirmCycleData

        public MvxCommand CommandConfirmCycleData
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                return _commandConfirmCycleData ??
                       (_commandConfirmCycleData =
                           new MvxCommand(() => confirmCycleData()));
            }
        }

        /// <summary>
        /// In New mode this also attaches the new cycle to the group's server id. In Edit mode it
        /// keeps the GroupId the loaded cycle already has.
        /// </summary>
        public void confirmCycleData()
        {
            CycleDataConfirmed = true;
            if (Mode == ViewModelNavType.New)
            {
                _cycle.GroupId = SavingsGroup.IdOnServer;
            }
        }

        #endregion

    
        #endregion

        #region Cycle

        public ICycle Cycle
        {
            get { return _cycle; }
        }

        #endregion

        #region AllTrainerList

        public Dictionary<int, string> AllTrainerList
        {
            get { return _allTrainerList; }
            set
            {
                _allTrainerList = value;
                RaisePropertyChanged(() => AllTrainerList);
            }
        }
        #endregion

        #region ElligebleMonitoredByList

        public Dictionary<int, string> ElligebleMonitoredByList
        {
            get { return _elligibleMonitoredByList; }
            set
            {
                _elligibleMonitoredByList = value;
                RaisePropertyChanged(() => ElligebleMonitoredByList);
            }
        }
        #endregion

        #region GroupStatusList

        public Dictionary<int, string> GroupStatusList
        {
            get { return _groupStatusList; }
            set
            {
                _groupStatusList = value;
                RaisePropertyChanged(() => GroupStatusList);
            }
        }
        #endregion

        #region SelectedGroupStatusId

        public int SelectedGroupStatusId
        {
            get { return _selectedGroupStatusId; }
            set
            {
                _selectedGroupStatusId = value;

                // GroupStatusList must be set before any value other than -1 is assigned, because
                // ContainsKey is called on it. For example, 3 with a list {3: "X"} shows "X",
                // while -1 or an id missing from the list shows "".
                if (value != -1 && GroupStatusList.ContainsKey(value))
                {
                    VbtfGroupStatus.Value = GroupStatusList[value];
                }
                else
                {
                    VbtfGroupStatus.Value = "";
                }
                RaisePropertyChanged(() => SelectedGroupStatusId);
            }
        }

        #endregion

        #region SelectedTrainerId

        public int SelectedTrainerId
        {
            get { return _selectedTrainerId; }
            set
            {
                _selectedTrainerId = value;
                // Looks the id up in ElligebleMonitoredByList, not AllTrainerList, so an id found
                // only in the full trainer list leaves the display text empty.
                if (_selectedTrainerId != -1 && ElligebleMonitoredByList.ContainsKey(value))
                {
                    VbtfMonitoredBy.Value = ElligebleMonitoredByList[value];
                 
                }
                else
                {
                    VbtfMonitoredBy.Value = "";
                }
                RaisePropertyChanged(() => SelectedTrainerId);
            }
        }

        #endregion

        #region LatestCycle

        public ICycle LatestCycle
        {
            get
            {
                if (_latestCycle == null)
                {
                    // Blocks the calling thread while the async service call runs. If the service
                    // returns null, the cache stays null and the call is repeated on the next
                    // read.
                    _latestCycle = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetLatestCycle(SavingsGroup.IdOnServer));
                    // Only a new cycle is prefilled from the previous one; in Edit mode the loaded
                    // values are kept. The cast requires the service to return a Cycle instance.
                    if (_latestCycle != null & Mode == ViewModelNavType.New)
                    {
                        LoadCycleValues((Cycle) _latestCycle);
                    }
                }
            return _latestCycle;
            }

            set
            {
                _latestCycle = value;
                RaisePropertyChanged(() => LatestCycle);
            }
        }
        #endregion

        #region CanConfirmCycleData

        /// <summary>
        /// Reading this can trigger the synchronous fetch in LatestCycle.
        /// </summary>
        public bool CanConfirmCycleData { get { return LatestCycle != null; } }
        #endregion

        #region InputsEnabled

        public bool InputsEnabled
        {
            get {
                // The checks run in order: with no previous cycle, or in Edit mode, inputs are
                // enabled. Otherwise the stored flag decides, and it stays false until
                // CommandEnableInputs runs.
                if (LatestCycle == null)
                {
                    return true; //The input widgets are always enabled if this is the first cycle.
                }

                if (Mode == ViewModelNavType.Edit)
                {
                    return true;
                }
                return _inputsEnabled;
            }
            set
            {
                _inputsEnabled = value;
                RaisePropertyChanged(() => InputsEnabled);
            }
        }
        #endregion

        #region CommandEnableInputs
        public MvxCommand CommandEnableInputs
        {
            get
            {
                return _commandEnableInputs ??
                       (_commandEnableInputs =
                           new MvxCommand(OnCommandEnableInputs));
            }
        }

        /// <summary>
        /// Performs the same GroupId assignment as confirmCycleData, so either command ties a new
        /// cycle to the group.
        /// </summary>
        public void OnCommandEnableInputs()
        {
            InputsEnabled = true;
            if (Mode == ViewModelNavType.New)
            {
                _cycle.GroupId = SavingsGroup.IdOnServer;
            }
        }

        #endregion

        #region Fields

        public string GroupNameAndNumber
        {
            get
            {
                // Besides returning text, this getter writes VbtfDataGroupName.Value, so the
                // group-name field stays empty until the view reads this property.
                if (SavingsGroup == null)
                {
                    return "";
                }
                // A negative GroupNo shows the bare name. Otherwise the result is "Name - "
                // followed by GroupNo passed through ToMisNumber.
                if (SavingsGroup.GroupNo < 0)
                {
                    VbtfDataGroupName.Value = SavingsGroup.GroupName;
                    return SavingsGroup.GroupName;
                }
                else
                {
                    var result = $"{SavingsGroup.GroupName} - {SavingsGroup.GroupNo.ToMisNumber()}";
                    VbtfDataGroupName.Value = result;
                    return result;
                }
            }
        }

        #region VbtfDataGroupName
        public ValidableProperty2<string> VbtfDataGroupName
        {
            get { return _vbtfDataGroupName; }
            set
            {
                _vbtfDataGroupName = value;
                // Every Vbtf setter notifies twice under the same property name, through
                // OnPropertyChanged and through RaisePropertyChanged.
                OnPropertyChanged(nameof(VbtfDataGroupName));
                RaisePropertyChanged(() => VbtfDataGroupName);
            }
        }
        #endregion

        #region CycleNumber

        /// <summary>
        /// Exposes the raw text to validation; it is null when the field instance is missing.
        /// </summary>
        [ValidatableField]
        public string CycleNumber => VbtfCycleNumber?.Value;
        #endregion

        #region VbtfCycleNumber
        public ValidableProperty2<string> VbtfCycleNumber
        {
            get { return _vbtfCycleNumber; }
            set
            {
                _vbtfCycleNumber = value;
                OnPropertyChanged(nameof(VbtfCycleNumber));
                RaisePropertyChanged(() => VbtfCycleNumber);
            }
        }
        #endregion

        #region DateSavingsStarted

        [ValidatableField]
        public string DateSavingsStarted => VbtfDateStart?.Value;
        #endregion

        #region VbtfDateStart
        public ValidableProperty2<string> VbtfDateStart
        {
            get { return _vbtfDateStart; }
            set
            {
                _vbtfDateStart = value;
                OnPropertyChanged(nameof(VbtfDateStart));
                RaisePropertyChanged(() => VbtfDateStart);
            }
        }
        #endregion

        #region GroupStatus
        /// <summary>
        /// Validation receives the selected id as a string, not the display text. For example, id 3
        /// with a shown status gives "3", while a cleared selection (-1, empty text) gives null.
        /// </summary>
        [ValidatableField]
        public string GroupStatus => !string.IsNullOrEmpty(VbtfGroupStatus?.Value) ? SelectedGroupStatusId.ToString() : null;
        #endregion

        #region VbtfGroupStatus
        public ValidableProperty2<string> VbtfGroupStatus
        {
            get { return _vbtfGroupStatus; }
            set
            {
                _vbtfGroupStatus = value;
                OnPropertyChanged(nameof(VbtfGroupStatus));
                RaisePropertyChanged(() => VbtfGroupStatus);
            }
        }
        #endregion

        #region MonitoredBy
        /// <summary>
        /// In addition to the normal field checks, this attaches the named "InactiveTrainer"
        /// complex rule to the trainer selection.
        /// </summary>
        [ValidatableField]
        [ComplexValidation("InactiveTrainer")]
        public string MonitoredBy => !string.IsNullOrEmpty(VbtfMonitoredBy?.Value) ? SelectedTrainerId.ToString() : null;
        #endregion

        #region VbtfMonitoredBy
        public ValidableProperty2<string> VbtfMonitoredBy
        {
            get { return _vbtfMonitoredBy; }
            set
            {
                _vbtfMonitoredBy = value;
                OnPropertyChanged(nameof(VbtfMonitoredBy));
                RaisePropertyChanged(() => VbtfMonitoredBy);
            }
        }
        #endregion

        #region MembersAtStart

        [ValidatableField]
        public string MembersAtStart => VbtfMembersCount?.Value;
        #endregion

        #region VbtfMembersCount
        public ValidableProperty2<string> VbtfMembersCount
        {
            get { return _vbtfMembersCount; }
            set
            {
                _vbtfMembersCount = value;
                OnPropertyChanged(nameof(VbtfMembersCount));
                RaisePropertyChanged(() => VbtfMembersCount);
            }
        }
        #endregion

        #region SeedCapitalAtStart
        /// <summary>
        /// The reinvested-savings field feeds the cycle's SeedCapitalAtStart.
        /// </summary>
        [ValidatableField]
        public string SeedCapitalAtStart => VbtfSavingsReinvested?.Value;
        #endregion

        #region VbtfSavingsReinvested
        public ValidableProperty2<string> VbtfSavingsReinvested
        {
            get { return _vbtfSavingsReinvested; }
            set
            {
                _vbtfSavingsReinvested = value;
                OnPropertyChanged(nameof(VbtfSavingsReinvested));
                RaisePropertyChanged(() => VbtfSavingsReinvested);
            }
        }
        #endregion

        #region PropertyAtStart

        /// <summary>
        /// Attaches the "Ros" and "Rota" complex rules to the property amount.
        /// </summary>
        [ValidatableField]
        [ComplexValidation("Ros","Rota")]
        public string PropertyAtStart => VbtfProperty?.Value;
        #endregion

        #region VbtfProperty
        public ValidableProperty2<string> VbtfProperty
        {
            get { return _vbtfProperty; }
            set
            {
                _vbtfProperty = value;
                OnPropertyChanged(nameof(VbtfProperty));
                RaisePropertyChanged(() => VbtfProperty);
            }
        }
        #endregion
        #endregion


        #region GetData

        /// <summary>
        /// Overwrites fields of the working cycle in place and returns that same object rather than
        /// a copy.
        /// </summary>
        public override object GetData(int parentId)
        {

            // parentId wins over any GroupId that the commands or the loaded cycle set earlier.
            _cycle.GroupId = parentId;
            // An IdOnServer of 0 becomes -1; any other value is kept.
            _cycle.IdOnServer = _cycle.IdOnServer == 0 ? -1 : _cycle.IdOnServer;

            // Supplies an empty list when the cycle has no group data yet, so callers never
            // receive null here.
            _cycle.GroupData = _cycle.GroupData ?? new List<CycleGroupData>();

            // int.Parse throws on text it cannot read, such as the empty strings left by
            // ResetCycleValues. The fields need to pass validation before this runs.
            _cycle.CycleNumber = int.Parse (GetUnformattedDecimalString (VbtfCycleNumber.Value));

            // DateTime.Parse uses the current culture. .Date then drops any time part, so
            // "03/15/2020 14:00" is stored as midnight on that day.
            DateTime dateStarted = DateTime.Parse(VbtfDateStart.Value);
            _cycle.DateSavingsStarted = dateStarted.Date;

            // -1 is stored as-is when nothing is selected; the same applies to MonitoredBy.
            _cycle.GroupStatus = SelectedGroupStatusId;

            _cycle.MonitoredBy = SelectedTrainerId;

            _cycle.MembersAtStart = int.Parse(GetUnformattedDecimalString(VbtfMembersCount.Value));

            // Both money values go through GetAmountFromString, the counterpart of the FormatValue
            // calls in LoadCycleValues.
            _cycle.PropertyAtStart = GetAmountFromString(VbtfProperty.Value);
            _cycle.SeedCapitalAtStart = GetAmountFromString(VbtfSavingsReinvested.Value);

            return _cycle;
        }
    
        #endregion

        /// <summary>
        /// A null argument means a new record: it creates an empty Cycle and leaves the field
        /// values untouched. Any other object must be a Cycle, or the cast throws
        /// InvalidCastException. The returned object is the working cycle that GetData later fills.
        /// </summary>
        public override object AsssignValues(object obj)
        {
            if (obj == null) //new
            {
                _cycle = new Cycle();
                this.Mode = ViewModelNavType.New;
            }
            else //edit 
            {
                this.Mode = ViewModelNavType.Edit;
                _cycle = (Cycle)obj;
                LoadCycleValues(_cycle);
            }
            return _cycle;
        }

        /// <summary>
        /// Copies a cycle into the form. Assigning SelectedGroupStatusId and SelectedTrainerId runs
        /// their setters, which look the ids up in GroupStatusList and ElligebleMonitoredByList, so
        /// those lists should be loaded first.
        /// </summary>
        private void LoadCycleValues(Cycle cycle)
        {
            VbtfCycleNumber.Value = cycle.CycleNumber.ToString();

            // The date is shown through GetShortDateWithoutTime, which GetData later parses back
            // with DateTime.Parse.
            VbtfDateStart.Value = GetShortDateWithoutTime(cycle.DateSavingsStarted);

            SelectedGroupStatusId = cycle.GroupStatus;

            SelectedTrainerId = cycle.MonitoredBy;

            VbtfMembersCount.Value = cycle.MembersAtStart.ToString();
            // Each numeric value is first written in invariant-free ToString form and then
            // reformatted in place for the current UI culture.
            FormatValue(VbtfMembersCount, CultureInfo.CurrentUICulture);

            VbtfProperty.Value = cycle.PropertyAtStart.ToString();
            FormatValue(VbtfProperty,CultureInfo.CurrentUICulture);

            VbtfSavingsReinvested.Value = cycle.SeedCapitalAtStart.ToString();
            FormatValue(VbtfSavingsReinvested,CultureInfo.CurrentUICulture);


        }

        /// <summary>
        /// Clears every input and sets both selections to -1, so GroupStatus and MonitoredBy report
        /// null afterwards. It does not touch the group name, _cycle or Mode.
        /// </summary>
        public void ResetCycleValues()
        {
            VbtfCycleNumber.Value = "";
            VbtfDateStart.Value = "";
            SelectedGroupStatusId =-1;
            SelectedTrainerId =-1;

            VbtfMembersCount.Value = "";
            VbtfProperty.Value = "";
            VbtfSavingsReinvested.Value = "";
        }
    }
}
