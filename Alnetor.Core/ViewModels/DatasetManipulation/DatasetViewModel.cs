/*
 * Drives the add and edit screen for one dataset of a savings group cycle. Init loads everything
 * synchronously in a required order: the group, then all of its datasets, then the cycle, then the
 * trainer and status dictionaries, and in edit mode the existing group data and field values.
 * After that it builds the screen contents (Mdf, Udf and Sdf, plus one Ndf screen per network id)
 * and prefills select fields from the latest group data. ValidateAndSaveDataset validates the
 * cycle, the dataset and the dynamic screens, then runs SaveCommand. Saving and DeleteDataset both
 * build a Cycle graph through DataFromScreen and persist it with PreSaveAction, which reads the
 * shared OpMode to stamp statuses.
 */
namespace Alnetor.Core.ViewModels.DatasetManipulation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using RENNOTIA.Mobile.DatabaseLib;

    using DataTransferObjects.Onboarding.AppDictionaries;
    using Database;
    using Database.Models.SavingsGroups;
    using Database.Models.SavingsGroups.Interfaces;
    using Database.Models.ScreenDefinitions;
    using Database.Models.ScreenDefinitions.PrivateNetworks;
    using Database.Models.Trainers;

    using Enums;
    using Enums.OnBoarding;
    using Enums.Screens;

    using Extensions;

    using InversionOfControl;

    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;

    using Newtonsoft.Json;

    using Services;
    using Services.Analytics;
    using Services.Database;
    using Services.Database.Persistance;
    using Services.Logging;
    using Services.SavingsGroups;
    using Services.SavingsGroups.DatasetManipulation;
    using Services.SavingsGroups.DatasetManipulation.CycleGroupData;
    using Services.SavingsGroups.DatasetManipulation.Cycles;
    using Services.SavingsGroups.DatasetManipulation.PrivateNetworks;
    using Services.SavingsGroups.DataFieldScreens;
    using Services.Trainers;
    using Services.Validation;
    using Services.OnBoarding.AppDictionaries;
    
    using TalbeZo.Forms.Rules;
    using TalbeZo.Forms.Validation;

    using UiTemplates;

    using ViewModels.OnBoarding;
    using ViewModels.SavingsGroups;

    using Contents;
    using Contents.ArbitraryScreens;

    public class DatasetViewModel : BaseViewModels2
    {
        /// <summary>
        /// Loaded in Init from the cycle id before LoadDictionaries, because CacheTrainerListAsync
        /// reads its MonitoredBy to keep an inactive monitoring trainer eligible; it also feeds
        /// CycleData.AsssignValues.
        /// </summary>
        private ICycle _cycle;
        /// <summary>
        /// Stays null until GetTrainerType runs; GetSpontaneousId shows the no-trainer-type alert
        /// while it is null.
        /// </summary>
        private List<TrainerType> _trainerTypes;
        private Dictionary<int, string> _datasetTrainerList;
        /// <summary>
        /// Set to EDIT or NEW by Init and to DELETE by DeleteDataset; PreSaveAction reads it to
        /// decide which status each saved model gets.
        /// </summary>
        private OpMode OpMode;
        private IPrivateNetworksService _privateNetworksService;
        private ITrainersService trainerService;
        /// <summary>
        /// Lazy caches behind the Latest* properties; null means not loaded yet, so a lookup that
        /// returns null is repeated on every later get.
        /// </summary>
        private ICycle _latestCycle;
        private ICycleGroupData _latestGroupData;
        private List<IStandardDefinedField> _latestGroupStandardDefinedFieldData;
        private List<INetworkDefinedFields> _latestGroupPrivateNetworkScreenFieldData;
        private int _privateNetworkId;

        /// <summary>
        /// Set by the view; after a successful save it is invoked to show the result toast, and
        /// when it is unset an error is logged instead.
        /// </summary>
        public Action ActionShowDasetSaveResultToast { get; set; }

        /// <summary>
        ///     View model navigation mode
        /// </summary>
        public ViewModelNavType Navmode { get; private set; }

        /// <summary>
        ///     Group id.
        /// </summary>
        public int GroupIdOnServer { get; private set; }

        /// <summary>
        ///     Cycle id.
        /// </summary>
        public int CycleIdOnServer { get; private set; }

        /// <summary>
        /// Dataset Id
        /// </summary>
        public int DatasetIdOnServer { get; private set; }

        /// <summary>
        /// the user's navigation source
        /// </summary>
        public NavFromModel NavFromModel { get; private set; }

        /// <summary>
        /// Navigation values for Init; the property names are Init's parameter names.
        /// </summary>
        public class NavParams
        {
            public NavParams(ViewModelNavType navmode, int groupIdOnServer, int cycleIdOnServer, int datasetIdOnServer, NavFromModel navFrom)
            {
                this.navmode = navmode;
                this.groupIdOnServer = groupIdOnServer;
                this.cycleIdOnServer = cycleIdOnServer;
                this.datasetIdOnServer = datasetIdOnServer;
                this.navFrom = navFrom;
            }

            public ViewModelNavType navmode { get; }
            public int groupIdOnServer { get; }
            public int cycleIdOnServer { get; }
            public int datasetIdOnServer { get; }
            public NavFromModel navFrom { get; }
        }

        /// <summary>
        ///     Starts this instance.
        /// </summary>
        public override void Start()
        {

            // Only defers to the base start; all loading happens in Init.
            base.Start();
        }

        /// <summary>
        ///     Gets the analytics service.
        /// </summary>
        /// <value>The analytics service.</value>
        public AnalyticsService AnalyticsService { get; private set; }

        /// <summary>
        ///     Initializes the specified navigation mode.
        /// </summary>
        /// <param name="navmode">The navigation mode.</param>
        /// <param name="groupIdOnServer">The group identifier.</param>
        /// <param name="cycleIdOnServer">The cycle identifier.</param>
        /// <param name="datasetIdOnServer">The dataset identifier.</param>
        /// <param name="navFrom"></param>
        public void Init(
            ViewModelNavType navmode,
            int groupIdOnServer,
            int cycleIdOnServer,
            int datasetIdOnServer,
            NavFromModel navFrom)
        {
            // Must be resolved first: LoadDictionaries and the spontaneous trainer lookup below
            // both call this service.
            this.trainerService = Mvx.Resolve<ITrainersService>();
            this.Navmode = navmode;
            this.NavFromModel = navFrom;
            this.GroupIdOnServer = groupIdOnServer;
            this.CycleIdOnServer = cycleIdOnServer;
            this.DatasetIdOnServer = datasetIdOnServer;
            this.AnalyticsService = new AnalyticsService();

            // The group is loaded before anything else because GetDatasets, the CycleData getter
            // and DatasetDataContent all read SavingsGroup.
            this._savingsGroup = AsyncHelper.RunSync(async () =>
                await Mvx.Resolve<ISavingsGroupService>().GetGroupById(groupIdOnServer)
            );

            // Fills Datasets with the group data of every cycle of this group, blocking until
            // done.
            AsyncHelper.RunSync(async () => await this.GetDatasets(this.SavingsGroup));

            // This is the first touch of CycleData, so it is created here holding the loaded
            // group; its trainer lists are still null and are pushed in later by the
            // AllTrainerList and DatasetTrainerList setters.
            this._datasetDataContent = new DatasetDataContent(this.CycleData, this.Datasets)
            {
                SavingsGroup = this._savingsGroup
            };

            //load cached data
            List<StandardDefinedField> standardDefinedFields = null;
            // Both lists stay null in new mode, so the screens receive null when values are
            // assigned below.
            List<NetworkDefinedFields> definedFields = null;

            // The cycle must be loaded before LoadDictionaries, because trainer eligibility
            // compares against its MonitoredBy.
            this._cycle = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetCycleAsync(cycleIdOnServer));
            // Loads trainer types, group statuses and trainers in that order; GetStatusId below
            // needs the statuses in CycleData.GroupStatusList.
            AsyncHelper.RunSync(async()=>await this.LoadDictionaries());

            //get spontaneous trainer id
            int spontaneousTrainerId = trainerService.GetSpontaneousTrainerId(this.TrainersList);
            
            // Only Edit loads existing values by the dataset id; every other navigation mode is
            // treated as a new dataset.
            if (this.Navmode == ViewModelNavType.Edit)
            {
                this.OpMode = OpMode.EDIT;
                // The dataset is fetched by dataset id, and both field lists are then keyed on its
                // IdOnServer.
                this.GroupData
                    = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupData(datasetIdOnServer));
                standardDefinedFields = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDataStandardDfData(this.GroupData.IdOnServer));
                definedFields = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDataNdfData(this.GroupData.IdOnServer));
            }
            else
            {
                // For a new dataset the trainer defaults to the one who formed the group and the
                // status to "supervised".
                this.OpMode = OpMode.NEW;
                this.CycleData.SelectedTrainerId = this.SavingsGroup.GroupFormedById;

                // GetStatusId returns -1 when no status has that name, so the preset status can be
                // -1.
                int statusId = this.GetStatusId("supervised");
                this.CycleData.SelectedGroupStatusId = statusId;

                //if the fomer trainer is the spontaneous
                if (this.CycleData.SelectedTrainerId == spontaneousTrainerId)
                {
                    // A group formed by the spontaneous trainer gets the "self-managed" status
                    // instead and is flagged with IsSpontenousGroup.
                    int selfManagedStatusId = this.GetStatusId("self-managed");
                    this.CycleData.SelectedGroupStatusId = selfManagedStatusId;
                    this.IsSpontenousGroup = true;
                }
            }

            // Runs after the mode branch; in new mode GroupData is still null when it reaches
            // DatasetDataContent.
            this._cycleData.AsssignValues(this._cycle);
            this._datasetDataContent.AsssignValues(this.GroupData);
            // Screen fields are fetched only when nothing is cached yet, and the result is kept
            // for later calls.
            this.AllScreenFields = this.AllScreenFields ?? AsyncHelper.RunSync(async () => await Ioc.Resolve<IDataFieldScreensService>().GetPrivateNetworkScreenFieldsAsync());
            // Must run before the screen loop, because the Ndf screens are created from PnIdList.
            this.GetPrivateNetworkFieldIdListFromFields();

            // The screens are built only once. The first touch of DfScreensContent seeds Mdf, Udf
            // and Sdf, and one Ndf screen per network id is appended after them; for example,
            // PnIdList [4, 9] gives Mdf, Udf, Sdf, Ndf(4), Ndf(9).
            if (this._dfsScreenContent == null)
            {

                try {
                    foreach (var pnId in this.PnIdList)
                    {
                        this.DfScreensContent.Add(new ScreenDataFieldsContent(ScreenType.Ndf, pnId));
                    }

                    foreach (var screenDataFieldsContent in this.DfScreensContent)
                    {
                        // Each screen loads its field definitions synchronously before values are
                        // assigned to it.
                        AsyncHelper.RunSync(async () =>
                            await this.CacheScreenFieldsAsync(screenDataFieldsContent)
                        );
                        // Ndf screens receive the network field values; every other type, Mdf and
                        // Udf included, receives the standard field list.
                        if (screenDataFieldsContent.ScreenType == ScreenType.Ndf)
                        {
                            screenDataFieldsContent.AsssignValues(definedFields);
                        }
                        else
                        {
                            screenDataFieldsContent.AsssignValues(standardDefinedFields);
                        }
                    }
                } catch (Exception e) {
                    // The failure is logged and rethrown, so Init itself fails.
                    Logger.Error(e, true);
                    throw;
                }
            }

            // The listener is registered only after all values are assigned, and then the select
            // fields are prefilled.
            this.RegisterModelChangedListener();
            SetPreviousValuesForSelectFields();
        }

        /// <summary>
        /// Prefills select and radioGroup fields of every screen from the matching field values of
        /// the latest group data; fields with no previous value are left as they are.
        /// </summary>
        private void SetPreviousValuesForSelectFields()
        {
            foreach(var uiComponent in DfScreensContent) {
                foreach(var field in uiComponent.UiComponents) {
                    if(IsASelectField(field)) {
                        string value = GetPreviousDataValue(field);
                        if(!String.IsNullOrEmpty(value)) {
                            int result;
                            // we don't want 'select' field type to test true to this match
                            if(field.FieldType == "radioGroup" && int.TryParse(value, out result) ) {
                                field.SelectedOptionId = result;
                            }
                            // A select holds comma-separated ids: "3,5,x,3" adds 3 and 5 once
                            // each, skips x, and never duplicates ids already selected.
                            if(field.FieldType == "select") {
                                foreach(string item in value.Split(',')) {
                                    if(int.TryParse(item, out result) && !field.SelectedOptions.Contains(result)) {
                                        field.SelectedOptions.Add(result);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the network list for Ndf fields and the standard list for every other type, then
        /// looks the field up by id. It returns null when there is no latest data or no entry
        /// matches. Reading the Latest* properties can trigger their synchronous loads.
        /// </summary>
        public string GetPreviousDataValue(DataFieldHolder fieldHolder)
        {
            if(fieldHolder.Field.ScreenFieldTypeEnum == ScreenType.Ndf)
            {
                if(LatestGroupPrivateNetworkScreenFieldData == null)
                {
                    return null;
                }
                var previousData = this.GetPreviousNetworkFiedData(fieldHolder);
                if(previousData == null)
                {
                    return null;
                }
                return previousData.Value;
            }
            else
            {
                if(LatestGroupStandardDefinedFieldData == null)
                {
                    return null;
                }
                var previousData = this.GetPreviousStandardFiedData(fieldHolder);
                if(previousData == null)
                {
                    return null;
                }
                return previousData.Value;
            }
        }

        public IStandardDefinedField GetPreviousStandardFiedData(DataFieldHolder field)
        {
            // Find returns the first entry with the field's id, or null; callers have already
            // checked that the list is not null.
            return LatestGroupStandardDefinedFieldData.Find(x => x.FieldId == field.Id);
        }

        public INetworkDefinedFields GetPreviousNetworkFiedData(DataFieldHolder field)
        {
            // Same lookup as the standard variant, against the latest network field data.
            return LatestGroupPrivateNetworkScreenFieldData.Find(x => x.FieldId == field.Id);
        }

        /// <summary>
        /// Only these two field types get previous option values applied.
        /// </summary>
        private bool IsASelectField(DataFieldHolder field)
        {
            if(field.FieldType == "select")
            {
                return true;
            }
            if(field.FieldType == "radioGroup")
            {
                return true;
            }
            return false;
        }

        public bool IsSpontenousGroup { get; set; }

        /// <summary>
        /// Compares each status name case-insensitively in the current culture and returns the key
        /// of the first match, or -1 when none matches. GroupStatusList must already be filled by
        /// GetGroupStatus.
        /// </summary>
        private int GetStatusId(string statusName)
        {
            var result = -1;
            foreach (var status in this.CycleData.GroupStatusList)
            {
                if (string.Equals(status.Value, statusName, StringComparison.CurrentCultureIgnoreCase))
                {
                    result = status.Key;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces Datasets with a new list, loads every cycle of the group, attaches each cycle's
        /// group data to it and flattens all of it into Datasets. Example: two cycles holding 2 and
        /// 0 datasets give a list of 2. With no cycles the list is empty.
        /// </summary>
        private async Task<List<ICycleGroupData>> GetDatasets(ISavingsGroup savingsGroup)
        {
            this.Datasets = new List<ICycleGroupData>();
            var cycles = await Mvx.Resolve<ICyclesService>().GetGroupCyclesAsync(savingsGroup.IdOnServer);

            if (cycles?.Count > 0)
            {
                foreach (var cycle in cycles)
                {
                    var cycleGroupData
                        = await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDatas(cycle.IdOnServer);
                    cycle.GroupData = cycleGroupData;
                    if (cycle.GroupData?.Count > 0)
                    {
                        this.Datasets.AddRange(cycle.GroupData.ToArray());
                    }
                }
            }

            return this.Datasets;
        }
        /// <summary>
        /// Lazily fetched by group id on the first get; a null result is fetched again on the next
        /// get.
        /// </summary>
        public ICycle LatestCycle
        {
            get
            {
                return this._latestCycle
                    ?? (this._latestCycle = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetLatestCycle(this.SavingsGroup.IdOnServer)));
            }
            set
            {
                this._latestCycle = value;
                this.RaisePropertyChanged(() => this.LatestCycle);
            }
        }
        public ICycleGroupData LatestGroupData
        {
            get
            {
                // The latest group data is looked up only when a latest cycle exists; otherwise
                // null is returned without caching anything.
                if (this.LatestCycle != null)
                {
                    this._latestGroupData = this._latestGroupData ?? (this._latestGroupData = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetLatestGroupData(this.LatestCycle.IdOnServer)));
                    return this._latestGroupData;
                }
                return null;
            }
            set
            {
                this._latestGroupData = value;
                this.RaisePropertyChanged(() => this.LatestGroupData);
            }
        }
        public List<IStandardDefinedField> LatestGroupStandardDefinedFieldData
        {
            get
            {
                // Depends on LatestGroupData, so the first read can fetch the cycle, the group
                // data and this list, in that order.
                if (this.LatestGroupData != null)
                {
                    this._latestGroupStandardDefinedFieldData = this._latestGroupStandardDefinedFieldData ?? (this._latestGroupStandardDefinedFieldData = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetLatestStandardDataFields(this.LatestGroupData.IdOnServer)));
                    return this._latestGroupStandardDefinedFieldData;
                }
                return null;
            }
            set
            {
                this._latestGroupStandardDefinedFieldData = value;
                this.RaisePropertyChanged(() => this.LatestGroupStandardDefinedFieldData);
            }
        }
        public List<INetworkDefinedFields> LatestGroupPrivateNetworkScreenFieldData
        {
            get
            {
                // Same lazy chain as the standard list, fetching the network field values of the
                // latest group data.
                if (this.LatestGroupData != null)
                {
                    this._latestGroupPrivateNetworkScreenFieldData = this._latestGroupPrivateNetworkScreenFieldData ?? (this._latestGroupPrivateNetworkScreenFieldData = AsyncHelper.RunSync(async () => await Mvx.Resolve<ICyclesService>().GetLatestPnsDataFields(this.LatestGroupData.IdOnServer)));
                    return this._latestGroupPrivateNetworkScreenFieldData;
                }
                return null;
            }
            set
            {
                this._latestGroupPrivateNetworkScreenFieldData = value;
                this.RaisePropertyChanged(() => this.LatestGroupPrivateNetworkScreenFieldData);
            }
        }

        public List<ICycleGroupData> Datasets { get; set; }

        public ICycleGroupData GroupData { get; set; }
        private ISavingsGroup _savingsGroup;
        public ISavingsGroup SavingsGroup
        {
            get
            {
                return this._savingsGroup;
            }
            set
            {
                this._savingsGroup = value;
                this.RaisePropertyChanged(() => this.SavingsGroup);
            }
        }

        private CycleDataContent _cycleData;

        /// <summary>
        /// Created on first read with the current group and trainer lists; when those lists are set
        /// later, their setters push the new values into this instance.
        /// </summary>
        public CycleDataContent CycleData
        {
            get
            {
                if (this._cycleData == null)
                {
                    this._cycleData = new CycleDataContent { SavingsGroup = this.SavingsGroup, ElligebleMonitoredByList = this.DatasetTrainerList, AllTrainerList = this.AllTrainerList };
                }

                return this._cycleData;
            }

            set
            {
                this._cycleData = value;
                this.RaisePropertyChanged(() => this.CycleData);
            }
        }
        private DatasetDataContent _datasetDataContent;

        public DatasetDataContent DatasetDataContent
        {
            get
            {
                return this._datasetDataContent;
            }

            set
            {
                this._datasetDataContent = value;
                this.RaisePropertyChanged(() => this.DatasetDataContent);
            }
        }

        public List<ITrainer> ElligibleDatasetTrainerList { get; set; }

        private Dictionary<int, string> _allTrainerList;

        public Dictionary<int, string> AllTrainerList
        {
            get
            {
                return this._allTrainerList;
            }

            set
            {
                this._allTrainerList = value;
                // Forwarded into CycleData, which may create it here if nothing has read it yet.
                this.CycleData.AllTrainerList = this._allTrainerList;
                this.RaisePropertyChanged(() => this.AllTrainerList);
            }
        }

        public Dictionary<int, string> DatasetTrainerList
        {
            get
            {
                return this._datasetTrainerList;
            }

            set
            {
                this._datasetTrainerList = value;
                // Forwarded so CycleData offers the same monitored-by choices that this list
                // holds.
                this.CycleData.ElligebleMonitoredByList = this._datasetTrainerList;
                this.RaisePropertyChanged(() => this.DatasetTrainerList);
            }
        }

        /// <summary>
        /// Updated only when a spontaneous trainer id is found; it then tells whether any eligible
        /// trainer remains.
        /// </summary>
        public bool TrainerListExists { get; private set; }

        /// <summary>
        /// The order matters: trainer types must exist before CacheTrainerListAsync checks for
        /// them, and statuses fill CycleData.GroupStatusList for GetStatusId.
        /// </summary>
        public async Task LoadDictionaries()
        {
            await this.GetTrainerType();
            await this.GetGroupStatus();
            await this.CacheTrainerListAsync();
        }

        private List<TrainerType> TrainerTypes
        {
            get
            {
                return this._trainerTypes;
            }

            set
            {
                this._trainerTypes = value;
            }
        }

        public List<IAppDictionaryBase> TrainerTypesList { get; set; }
        public async Task GetTrainerType()
        {
            try
            {
                var appDictionariesService = Mvx.Resolve<IAppDictionariesService>();

                this.TrainerTypes = await appDictionariesService.GetDictionaryAsync<TrainerType>();

                // The list is appended to, not replaced, so a second call adds the trainer types
                // again.
                this.TrainerTypesList = this.TrainerTypesList ?? new List<IAppDictionaryBase>();

                if (this.TrainerTypes != null)
                {
                    this.TrainerTypesList.AddRange(this.TrainerTypes.ToArray());
                }
            }
            catch (Exception e)
            {
                Mvx.Resolve<ILoggingService>().Error(e, true);
                throw;
            }
        }

        public List<IAppDictionaryBase> GroupStatusesList { get; set; }
        public async Task GetGroupStatus()
        {
            try
            {
                // Like the trainer types, statuses are appended to any existing list.
                this.GroupStatusesList = this.GroupStatusesList ?? new List<IAppDictionaryBase>();
                var groupStatues = await Mvx.Resolve<IAppDictionariesService>().GetDictionaryAsync<GroupStatus>();

                if (groupStatues != null)
                {
                    this.GroupStatusesList.AddRange(groupStatues.ToArray());

                    // Maps status id to name; ToDictionary throws ArgumentException if two
                    // statuses share an id.
                    this.CycleData.GroupStatusList
                        = this.GroupStatusesList.ToDictionary(status => status.Id, status => status.Name);
                }
            }
            catch (Exception e)
            {
                Mvx.Resolve<ILoggingService>().Error(e, true);
                throw;
            }
        }

        /// <summary>
        /// A null screen is skipped, which HasFields relies on when no screen of the requested type
        /// exists.
        /// </summary>
        private async Task CacheScreenFieldsAsync(ScreenDataFieldsContent screen)
        {
            if (screen != null)
            {
                await screen.LoadFieldsAsync();
            }
        }

        public List<Trainer> TrainersList { get; set; }

        /// <summary>
        /// Loads the trainers visible to the user. AllTrainerList gets all of them. The dataset
        /// list keeps active trainers plus the inactive trainer that monitors this cycle, and then
        /// drops the spontaneous trainer unless the group was formed by it. If no spontaneous id is
        /// found, the view model closes.
        /// </summary>
        private async Task CacheTrainerListAsync()
        {
            var trainerList = await this.trainerService.GetAllTrainersByProjectAndUserId();
            this.TrainersList = trainerList;
            this.AllTrainerList = this.TrainersList.ToDictionary(trainer => trainer.IdOnServer, trainer => trainer.Name);

            // Example: A is active with id 1, B is inactive with id 2 and C is inactive with id 3,
            // and the cycle's MonitoredBy is 2; then A and B are eligible. With no cycle,
            // MonitoredBy is null and only active trainers pass.
            this.ElligibleDatasetTrainerList = this.TrainersList.Where(tk => ((!tk.Active) && (tk.IdOnServer == this._cycle?.MonitoredBy)) || (tk.Active)).Cast<ITrainer>().ToList(); //monitored by can be nullable
            this.DatasetTrainerList = this.ElligibleDatasetTrainerList.ToDictionary(trainer => trainer.IdOnServer, trainer => trainer.Name);
            this.GetSpontaneousId();

            var spontaneousId = this.GetSpontaneousId();
            // Example: with spontaneous id 5 and a group formed by trainer 8, id 5 is removed from
            // the choices; a group formed by 5 keeps it.
            if (spontaneousId > 0)
            {
                if (this.SavingsGroup.GroupFormedById != spontaneousId)
                {
                    this.DatasetTrainerList.Remove(spontaneousId);
                }
                this.TrainerListExists = this.DatasetTrainerList.Count > 0;
                this.RaisePropertyChanged(() => this.TrainerListExists);
            }
            else
            {
                this.Close(this);
            }
        }

        /// <summary>
        /// Returns the spontaneous trainer id when it is positive, otherwise shows the go-home
        /// alert and returns 0. A separate alert is shown first when trainer types are missing, so
        /// both alerts can appear.
        /// </summary>
        private int GetSpontaneousId()
        {
            if (this.TrainerTypes == null)
            {
                this.ShowAlert("", AppResources.NoTrainerTypeMessage, new[] { AppResources.GoHome }, this.NavigateToDashCallback);
            }

            var spontaneousId = this.trainerService.GetSpontaneousTrainerId(this.TrainersList);
            if (spontaneousId > 0)
            {
                return spontaneousId;
            }

            this.ShowAlert("", AppResources.NoTrainerTypeMessage, new[] { AppResources.GoHome }, this.NavigateToDashCallback);
            return 0;
        }

        /// <summary>
        /// Button 0 also opens the dashboard; any button closes this view model.
        /// </summary>
        private void NavigateToDashCallback(int button)
        {
            if (button == 0)
            {
                ShowViewModel<DashboardViewModel>();
            }
            this.Close(this);
        }

        /// <summary>
        /// First always finds a match, because DfScreensContent always seeds one Mdf, one Udf and
        /// one Sdf screen.
        /// </summary>
        public ScreenDataFieldsContent UdfScreen => this.DfScreensContent.First(a => a.ScreenType == ScreenType.Udf);

        public ScreenDataFieldsContent SdfScreen => this.DfScreensContent.First(a => a.ScreenType == ScreenType.Sdf);

        public int PrivateNetworkId
        {
            get { return this._privateNetworkId; }
            set
            {
                this._privateNetworkId = value;
                this.RaisePropertyChanged(() => this.PrivateNetworkId);
            }
        }

        /// <summary>
        /// For non-Ndf types this is the index of the first screen of that type. For Ndf it is the
        /// index of the screen whose NetworkId equals PrivateNetworkId. Example: with screens Mdf,
        /// Udf, Sdf, Ndf(4), Ndf(9) and PrivateNetworkId 9, the index is 4; with no match,
        /// IndexOf(null) gives -1.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                if (this._currentScreenType != ScreenType.Ndf)
                {
                    return this.DfScreensContent.IndexOf( this.DfScreensContent.FirstOrDefault(a => a.ScreenType == this._currentScreenType));
                }
                foreach (var item in this.DfScreensContent)
                {
                    if (item.NetworkId == this.PrivateNetworkId)
                    {
                        this.PrivateNetworkId = this.PrivateNetworkId;
                        break;
                    }
                }

                return this.DfScreensContent.IndexOf(this.DfScreensContent.FirstOrDefault(a => a.NetworkId
                    == this.PrivateNetworkId && a.ScreenType == this._currentScreenType));
            }
        }

        private ScreenType _currentScreenType;
        public ScreenType CurrentScreenType
        {
            get
            {
                return this._currentScreenType;
            }

            set
            {
                this._currentScreenType = value;
                this.RaisePropertyChanged(() => this.CurrentScreenType);
            }
        }

        /// <summary>
        /// Builds a new list on each read, keeping the order in which the Ndf screens were
        /// appended.
        /// </summary>
        public List<ScreenDataFieldsContent> NdfScreen => (from screenDataFieldsContent in this.DfScreensContent where screenDataFieldsContent.ScreenType == ScreenType.Ndf select screenDataFieldsContent).ToList();

        public ScreenDataFieldsContent MdfScreen => this.DfScreensContent.First(a => a.ScreenType == ScreenType.Mdf);

        private readonly List<ScreenType> _cachedScreens = new List<ScreenType>();
        /// <summary>
        /// The first call for a type loads the first screen of that type, records the type and then
        /// recurses once to answer from the cache. Later calls never reload. It returns true only
        /// when that screen has at least one field, so an absent screen gives false.
        /// </summary>
        public bool HasFields(ScreenType key)
        {
            if (this._cachedScreens.Any(a => a == key))
            {
                return this.DfScreensContent.FirstOrDefault(a => a.ScreenType == key)?.ScreenFields?.Count > 0;
            }
            AsyncHelper.RunSync(async () => await this.CacheScreenFieldsAsync(this.DfScreensContent.FirstOrDefault(a => a.ScreenType == key)));
            this._cachedScreens.Add(key);
            return this.HasFields(key);
        }

        public List<INetworkDefinedFields> NetworkFieldList { get; set; }
        public Dictionary<string, List<IScreenField>> AllScreenFields { get; set; }
        public List<int> PnIdList { get; set; }

        /// <summary>
        /// Runs only once and collects each PnId above zero in first-seen order. The query is lazy,
        /// so Contains sees ids added earlier in the same loop; that is what removes duplicates.
        /// Example: PnIds 0, 4, 4, 9 give [4, 9].
        /// </summary>
        private void GetPrivateNetworkFieldIdListFromFields()
        {
            if (this.PnIdList != null) return;
            this.PnIdList = new List<int>();
            var fields = from screenField in this.AllScreenFields
                         from fieldList in screenField.Value
                         where fieldList.PnId > 0
                         && !this.PnIdList.Contains(fieldList.PnId)
                         select fieldList;

            foreach (var screenField in fields)
            {
                this.PnIdList.Add(screenField.PnId);
            }
        }

        private List<ScreenDataFieldsContent> _dfsScreenContent;

        /// <summary>
        /// Seeds Mdf, Udf and Sdf in that order on first read; Init appends the Ndf screens after
        /// them.
        /// </summary>
        public List<ScreenDataFieldsContent> DfScreensContent => this._dfsScreenContent ?? (this._dfsScreenContent = new List<ScreenDataFieldsContent>
        {
            new ScreenDataFieldsContent(ScreenType.Mdf),
            new ScreenDataFieldsContent(ScreenType.Udf),
            new ScreenDataFieldsContent(ScreenType.Sdf)
        });

        /// <summary>
        /// Nothing is shown, and the callback never runs, unless CoreDialogs is a CoreDialogs
        /// instance.
        /// </summary>
        private void ShowAlert(string title, string text, string[] buttons, Action<int> buttonClickedCallback)
        {
            var coreDialogs = this.CoreDialogs as CoreDialogs;
            coreDialogs?.Alert(title, text, buttons, buttonClickedCallback);

        }

        private bool _showCancelDataEntryPrompt;

        /// <summary>
        /// Setting true either prompts, when the data has changed and is dirty, or closes at once,
        /// first replacing the top view with the dashboard for NewGroup and AddDataset navigation.
        /// Setting false only stores the value and raises the change.
        /// </summary>
        public bool ShowCancelDataEntryPrompt
        {
            get
            {
                return this._showCancelDataEntryPrompt;
            }

            set
            {
                this._showCancelDataEntryPrompt = value;

                if (value)
                {
                    if (HasChanged && IsDirty)
                    {
                        this.AddEditDatasetCancelPrompt();
                    }
                    else
                    {
                        if ((this.NavFromModel == NavFromModel.NewGroup) || (this.NavFromModel == NavFromModel.AddDataset))
                        {
                            ShowViewModel<DashboardViewModel>(presentationBundle: new MvxBundle(new Dictionary<string, string> { { "NavigationMode", NavigationMode.ReplaceTopView.ToString() } }));
                        }
                        this.Close(this);
                    }
                }

                this.RaisePropertyChanged(() => this.ShowCancelDataEntryPrompt);
            }
        }

        private bool _showDeleteDatasetPrompt;

        /// <summary>
        /// Setting true asks for confirmation, and DeleteDatasetCallBack runs the delete when
        /// button 0 is chosen.
        /// </summary>
        public bool ShowDeleteDatasetPrompt
        {
            get
            {
                return this._showDeleteDatasetPrompt;
            }

            set
            {
                this._showDeleteDatasetPrompt = value;

                if (this.ShowDeleteDatasetPrompt)
                {
                    // When GroupData is null, string.Format fills the date placeholder with an
                    // empty string.
                    this.ShowAlert("", string.Format(AppResources.DeleteDatasetWarning, this.GroupData?.CollectionDate.Date.ToDisplayDateFormat()), new[]
                    {
                        AppResources.DeleteDataset, AppResources.KeepDataset
                    }, this.DeleteDatasetCallBack);
                }
            }
        }
        private MvxCommand _saveCommand;

        /// <summary>
        /// Built once; the async lambda means Execute returns before the save finishes, so
        /// ValidateAndSaveDataset returns without waiting for it.
        /// </summary>
        public MvxCommand SaveCommand
        {
            get {
                if (this._saveCommand == null)
                {
                    this._saveCommand = new MvxCommand( async() => await this.SaveToDbAsync());
                }
                return this._saveCommand;
            }
        }
        private bool _showDasetSaveResultToast;

        /// <summary>
        /// Called only after a successful save in SaveToDbAsync.
        /// </summary>
        private void InvokeActionShowDasetSaveResultToast()
        {
            if (this.ActionShowDasetSaveResultToast == null)
            {
                Logger.Error("ActionShowDasetSaveResultToast not set in DatasetViewModel");
                return;
            }
            this.ActionShowDasetSaveResultToast.Invoke();
        }

        /// <summary>
        /// Set to Success or Failed by SaveToDbAsync and DeleteDataset; on failure the exception is
        /// kept in DatabaseOperationStatusException.
        /// </summary>
        public DatabaseOperationStatus DatabaseOperationStatus { get; set; }

        /// <summary>
        /// Builds a new object graph on each read: a Cycle from CycleData for the group, one group
        /// data from DatasetDataContent under that cycle's id, then per screen the Ndf values are
        /// concatenated, and Sdf and Udf replace their own lists. Mdf screens contribute nothing
        /// here. Example: two Ndf screens with 3 and 2 values give NdfData 5 entries.
        /// </summary>
        private Cycle DataFromScreen
        {
            get
            {
                var cycle = (Cycle)this.CycleData.GetData(this.SavingsGroup.IdOnServer);
                cycle.GroupData = new List<CycleGroupData>
                {
                    (CycleGroupData)this.DatasetDataContent.GetData(cycle.IdOnServer)
                };

                foreach (var item in this.DfScreensContent)
                {
                    if (item.ScreenType == ScreenType.Ndf)
                    {
                        // The first Ndf screen creates the list unless DatasetDataContent already
                        // supplied one; every later Ndf screen appends to it.
                        if (cycle.GroupData[0].NdfData != null)
                        {
                            cycle.GroupData[0].NdfData.AddRange(this.GetTypedList<NetworkDefinedFields>(item.GetData(cycle.GroupData[0].IdOnServer)));
                        }
                        else
                        {
                            cycle.GroupData[0].NdfData = this.GetTypedList<NetworkDefinedFields>(item.GetData(cycle.GroupData[0].IdOnServer));
                        }

                    }
                    else if (item.ScreenType == ScreenType.Sdf)
                    {
                        cycle.GroupData[0].SdfData = this.GetTypedList<StandardDefinedField>(item.GetData(cycle.GroupData[0].IdOnServer));

                    }
                    else if (item.ScreenType == ScreenType.Udf)
                    {
                        cycle.GroupData[0].UdfData = this.GetTypedList<StandardDefinedField>(item.GetData(cycle.GroupData[0].IdOnServer));
                    }
                }
                return cycle;
            }
        }

        public Exception DatabaseOperationStatusException { get; set; }

        /// <summary>
        /// Tells the core the status of delete operation for a dataset.
        /// </summary>
        /// <returns>A blank black task.</returns>
        public async Task DeleteDataset()
        {
            //set the opmode to delete
            this.OpMode = OpMode.DELETE;

            // OpMode is switched to DELETE before the graph is built, so PreSaveAction marks every
            // non-cycle model deleted. On success the view model closes; on failure the exception
            // is stored. The toast flag is raised in both cases.
            try
            {
                var data = this.DataFromScreen;

                //save the dataset
                data.GroupData[0].SystemStatus = (int)SystemStatuses.Deleted;
                var savedModels = await Mvx.Resolve<INestedObjectsSaverService>().SaveAsync(
                    new List<Cycle> { data },
                    this.SavingsGroup as SavingsGroup,
                    false,
                    default(Guid),
                    this.PreSaveAction);
                this.DatabaseOperationStatus = DatabaseOperationStatus.Success;
                this.Close(this);
            }
            catch (Exception e)
            {
                this.DatabaseOperationStatusException = e;
                this.DatabaseOperationStatus = DatabaseOperationStatus.Failed;
            }
            finally
            {
                this.ShowDeleteDatasetToast = true;
            }
        }

        /// <summary>
        /// Cycle records, matched by the Cycle class name, are always saved with status Ok and
        /// never flagged deleted, so a delete keeps the cycle. Every other model gets Deleted and
        /// IsDeleted in DELETE mode, and Ok otherwise.
        /// </summary>
        private void PreSaveAction(DbModelsBase model)
        {
            if (model.TableName.Equals(new Cycle().GetType().Name))
            {
                model.SystemStatus = (int)SystemStatuses.Ok;
                return;
            }

            if (this.OpMode == OpMode.DELETE)
            {
                model.IsDeleted = true;
            }
            model.SystemStatus = this.OpMode == OpMode.DELETE
                ? (int)SystemStatuses.Deleted
                : (int)SystemStatuses.Ok;
        }

        /// <summary>
        /// Saves the cycle graph, marks the group unsynced and saves it, sets Success, shows the
        /// toast, navigates and closes. Any exception is logged and stored as Failed, and the view
        /// model stays open.
        /// </summary>
        private async Task SaveToDbAsync()
        {
            try
            {
                var data = this.DataFromScreen;

                //save the dataset
                var savedModels = await Mvx.Resolve<INestedObjectsSaverService>().SaveAsync(
                    new List<Cycle> { data },
                    this.SavingsGroup as SavingsGroup,
                    false,
                    default(Guid),
                    this.PreSaveAction,
                    isServerRecord: false);

                //update the group
                var savingsGroup = (SavingsGroup)this.SavingsGroup;
                savingsGroup.IsSynced = false;
                await Mvx.Resolve<IDatabaseService>().SaveAsync(savingsGroup);

                this.DatabaseOperationStatus = DatabaseOperationStatus.Success;
                this.InvokeActionShowDasetSaveResultToast();
                // Navigation happens only when a source was given: NewGroup and any other
                // non-default source go to the dashboard, while GroupList goes to the group
                // listing.
                if (this.NavFromModel != default(NavFromModel))
                {
                    if (this.NavFromModel == NavFromModel.NewGroup)
                        this.GoTo<DashboardViewModel>();
                    else if (this.NavFromModel == NavFromModel.GroupList)
                        this.GoTo<SavingsGroupListingViewModel>();
                    else
                        this.GoTo<DashboardViewModel>();
                }
                this.Close(this);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                this.DatabaseOperationStatusException = e;
                this.DatabaseOperationStatus = DatabaseOperationStatus.Failed;
            }
        }

        /// <summary>
        /// Null input gives an empty list; otherwise each element is cast to TType, and a
        /// non-enumerable input or an element of another type throws InvalidCastException.
        /// </summary>
        private List<TType> GetTypedList<TType>(object obj)
        {
            List<TType> data = new List<TType>();


            var enumerable = (IEnumerable)obj;

            if (enumerable == null) return data;

            var objes = enumerable as IList<object> ?? enumerable.Cast<object>().ToList();

            for (int i = 0; i < objes.Count(); i++)
            {
                data.Add((TType)objes.ElementAt(i));
            }
            return data;
        }

        /// <summary>
        /// The form is named after the screen type, or after ModelName for Ndf so that each network
        /// gets its own name; only fields for which the service returns a rule add one.
        /// </summary>
        private FormValidationRules GetDynamicScreenRules(ScreenDataFieldsContent screen)
        {
            var formName = screen.ScreenType.ToString();
            if (screen.ScreenType == ScreenType.Ndf)
            {
                formName = screen.ModelName;
            }

            var rules = new FormValidationRules
            {
                // or network name
                FormName = formName,
                FieldRules = new List<FormFieldRules>()
            };
            var validationService = new ValidationService();

            foreach (var uiComponent in screen.UiComponents)
            {
                var fieldRule = validationService.GetScreenFieldRule(uiComponent.Field);
                if (fieldRule != null)
                    rules.FieldRules.Add(fieldRule);
            }
            return rules;
        }

        /// <summary>
        /// Validates Sdf, Udf and each Ndf screen with a fresh validator per screen and adds the
        /// failures to the dictionary under the type name or the ModelName. An exception thrown
        /// inside Validate is logged and leaves that screen counted as valid. Ndf ModelNames must
        /// be distinct, since Dictionary.Add throws on a repeated key.
        /// </summary>
        private bool ValidateDynamicScreens(Dictionary<string, List<Error>> errorsAndWarnings)
        {
            var screensAreValid = true;

            if (this.SdfScreen != null)
            {
                IValidator sdfValidator = new ValidatorFactory().Create();

                var rules = this.GetDynamicScreenRules(SdfScreen);

                bool sdfValidation = true;
                try
                {
                    sdfValidation = sdfValidator.Validate(SdfScreen.ValidatableFields, rules);

                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
                if (!sdfValidation)
                {
                    screensAreValid = false;
                    var screenId = SdfScreen.ScreenType.ToString();
                    errorsAndWarnings.Add(screenId, sdfValidator.Errors);
                }
            }

            if (this.UdfScreen != null)
            {
                IValidator udfValidator = new ValidatorFactory().Create();

                var rules = this.GetDynamicScreenRules(UdfScreen);

                bool udfValidation = true;
                try
                {
                    udfValidation = udfValidator.Validate(UdfScreen.ValidatableFields, rules);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
                if (!udfValidation)
                {
                    screensAreValid = false;
                    var screenId = UdfScreen.ScreenType.ToString();
                    errorsAndWarnings.Add(screenId, udfValidator.Errors);
                }
            }

            foreach (var screen in NdfScreen)
            {
                var screenId = screen.ScreenType.ToString();

                screenId = screen.ModelName;

                IValidator ndfValidator = new ValidatorFactory().Create();

                var rules = this.GetDynamicScreenRules(screen);

                bool ndfValidation = true;
                try
                {
                    ndfValidation = ndfValidator.Validate(screen.ValidatableFields, rules);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
                if (!ndfValidation)
                {
                    screensAreValid = false;
                    errorsAndWarnings.Add(screenId, ndfValidator.Errors);
                }
            }

            return screensAreValid;
        }

        /// <summary>
        /// Every validator runs with no short-circuit, so all errors are collected. The save runs
        /// when the form is valid, or when the action is AcceptAndSave and only warnings remain.
        /// The return value is formValid either way. Example: only warnings with AcceptAndSave
        /// saves and returns false. An exception is logged and returns true.
        /// </summary>
        public bool ValidateAndSaveDataset(string action = null)
        {
            try {
                var errorsAndWarnings = new Dictionary<string, List<Error>>();

                var cycleDataValidator = new ValidatorFactory().Create();
                var datasetValidator = new ValidatorFactory().Create();
                var service = new ValidationService();
                var cycleDataValidationRules = service.GetCycleDataValidationRules(this.CycleData, this.SavingsGroup);
                var datasetValidationRules = service.GetDataSetValidationRules(this.DatasetDataContent, this.CycleData, this.SavingsGroup);

                var cycleValid = cycleDataValidator.Validate(this.CycleData, cycleDataValidationRules);

                var datasetValid = datasetValidator.Validate(this.DatasetDataContent, datasetValidationRules);

                if (cycleDataValidator.Errors.Count > 0)
                {
                    errorsAndWarnings.Add(AppResources.CycleData, cycleDataValidator.Errors);
                }

                if (datasetValidator.Errors.Count > 0)
                {
                    errorsAndWarnings.Add(AppResources.Dataset, datasetValidator.Errors);
                }

                var dynamicScreensValid = this.ValidateDynamicScreens(errorsAndWarnings);
                var formValid = cycleValid && datasetValid && dynamicScreensValid;

                this.ShowErrors(errorsAndWarnings);
                // Must follow ShowErrors, because HasErrors reads the ValidationErrors that
                // ShowErrors has just set.
                var warningsAccepted = this.AreWarningsAccepted(action);
                if (formValid || warningsAccepted)
                {
                    this.SaveCommand.Execute();
                }

                return formValid;
            }catch(Exception e) {
                Logger.Exception(e);
                return true;
            }
        }

        private bool AreWarningsAccepted(string action)
        {
            if (this.HasErrors)
            {
                return false;
            }
            return string.Equals(action, AppResources.AcceptAndSave);
        }

        /// <summary>
        /// Splits each entry into Error-level and Warning-level lists. When any errors exist, only
        /// errors are shown; otherwise the warnings are shown. Example: {Sdf: [E1, W1], Udf: [W2]}
        /// gives {Sdf: [E1]}. With no entries the errors are just cleared.
        /// </summary>
        private void ShowErrors(Dictionary<string, List<Error>> errorsAndWarnings)
        {

            this.ValidationErrors.Clear();

            if (errorsAndWarnings.Count == 0)
            {
                return;
            }

            var warnings = new Dictionary<string, List<Error>>();
            var errors = new Dictionary<string, List<Error>>();

            foreach (var error in errorsAndWarnings)
            {
                var possibleErrors =
                       error.Value.Where(e => e.Level == ValidationLevel.Error).ToList();

                var possibleWarnings =
                   error.Value.Where(e => e.Level == ValidationLevel.Warning).ToList();


                if (possibleErrors.Count > 0)
                {
                    errors.Add(error.Key, possibleErrors);
                }
                if (possibleWarnings.Count > 0)
                {
                    warnings.Add(error.Key, possibleWarnings);
                }
            }

            if (errors.Count > 0)
            {
                this.ValidationErrors = errors;
            }
            else if (warnings.Count > 0)
            {
                this.ValidationErrors = warnings; //show warnings
            }

        }

        private Dictionary<string, List<Error>> _validationErrors;

        public Dictionary<string, List<Error>> ValidationErrors
        {
            get
            {
                return this._validationErrors ?? (this._validationErrors = new Dictionary<string, List<Error>>());
            }

            set
            {
                this._validationErrors = value;
            }
        }
        /// <summary>
        /// True when any shown entry has Error level; because ShowErrors stores warnings only when
        /// there are no errors, this is false when only warnings or nothing are shown.
        /// </summary>
        bool HasErrors
        {
            get
            {
                var result = false;
                foreach (var error in this.ValidationErrors)
                {
                    foreach (var e in error.Value)
                    {
                        if (e.Level == ValidationLevel.Error)
                        {
                            result = true;
                            break;
                        }
                    }
                    if (result)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Button 0 discards the entered data and button 1 keeps it; AddEditDatasetCancelCallback
        /// handles both.
        /// </summary>
        private void AddEditDatasetCancelPrompt()
        {
            this.ShowAlert("", AppResources.DatasetDataEntryCancelWarning, new[]
            {
                AppResources.CancelSaveDataDiscardButton, AppResources.CancelSaveDataKeepDataButton
            }, this.AddEditDatasetCancelCallback);
        }

        /// <summary>
        /// Button 0 closes, first going to the dashboard for NewGroup and AddDataset navigation.
        /// Any other button resets the prompt flag through its setter, which on false neither
        /// prompts nor closes, and clears the dialog type.
        /// </summary>
        public void AddEditDatasetCancelCallback(int button)
        {
            if (button == 0)
            {
                if ((this.NavFromModel == NavFromModel.NewGroup) || (this.NavFromModel == NavFromModel.AddDataset))
                {
                    ShowViewModel<DashboardViewModel>(
                        presentationBundle: new MvxBundle(new Dictionary<string, string>
                        {
                            {"NavigationMode", NavigationMode.ReplaceTopView.ToString()}
                        }));
                }
                this.Close(this);
            }
            else
            {
                this.ShowCancelDataEntryPrompt = false;
                (this.CoreDialogs as CoreDialogs).TypeOfDialog = Enums.DialogType.None;
            }
        }

        /// <summary>
        /// Async void; DeleteDataset catches its own exceptions. Any button but 0 resets the
        /// backing flag without raising a change and drops CoreDialogs.
        /// </summary>
        public async void DeleteDatasetCallBack(int button)
        {
            if (button == 0)
            {
                await this.DeleteDataset();
            }
            else
            {
                this._showDeleteDatasetPrompt = false;
                this.CoreDialogs = null;
            }
        }

        /// <summary>
        /// Raises a change on each set so bound views update.
        /// </summary>
        private bool _enableCurrentSideButton;
        public bool EnableCurrentSideButton
        {
            get
            {
                return this._enableCurrentSideButton;
            }

            set
            {
                this._enableCurrentSideButton = value;
                this.RaisePropertyChanged(() => this.EnableCurrentSideButton);
            }
        }

        /// <summary>
        /// Raises a change on each set so bound views update.
        /// </summary>
        private bool _enableSideButtons;
        public bool EnableSideButtons
        {
            get
            {
                return this._enableSideButtons;
            }

            set
            {
                this._enableSideButtons = value;
                this.RaisePropertyChanged(() => this.EnableSideButtons);
            }
        }

        FormatingService formatingService = new FormatingService();

        /// <summary>
        /// Formatting is delegated to FormatingService, using the given field type, decimal places
        /// and culture.
        /// </summary>
        public string FormatPreviousValue(string value, string fieldType, int decimalPlaces, CultureInfo culture)
        {
            return formatingService.FormatValue(value, fieldType, decimalPlaces, culture);
        }

        private bool _showDeleteDatasetToast;

        public bool ShowDeleteDatasetToast
        {
            get
            {
                return this._showDeleteDatasetToast;
            }

            set
            {
                this._showDeleteDatasetToast = value;
                this.RaisePropertyChanged(() => this.ShowDeleteDatasetToast);
            }
        }

        /// <summary>
        /// Resolved on first use and then reused.
        /// </summary>
        private IPrivateNetworksService PrivateNetworkService
        {
            get
            {
                if (this._privateNetworksService == null)
                {
                    this._privateNetworksService = Mvx.Resolve<IPrivateNetworksService>();
                }
                return this._privateNetworksService;
            }
        }
        /// <summary>
        /// Replaces the top view and marks the request as a bookmark. Exceptions from ShowViewModel
        /// are caught and dropped, so callers such as SaveToDbAsync still go on to Close.
        /// </summary>
        public void GoTo<TViewModel>(object parameterValues = null) where TViewModel : MvxViewModel
        {
            try
            {
                this.ShowViewModel<TViewModel>(parameterValues, new MvxBundle(new Dictionary<string, string> { { "NavigationMode", NavigationMode.ReplaceTopView.ToString() } }), new MvxRequestedBy(MvxRequestedByType.Bookmark));
            }
            catch (Exception)
            {
            }
        }

        public IPrivateNetwork PrivateNetworkList { get; set; }

        /// <summary>
        /// Returns the Name of the network found by its id.
        /// </summary>
        public async Task<string> GetPrivateNetworkName(int privateNetworkId)
        {
            var result = await this.PrivateNetworkService.GetPrivateNetworkAsync(privateNetworkId);
            var pnName = result.Name;
            return pnName;
        }

        /// <summary>
        /// Extracts Private Network Ids from list of Private Network Fields
        /// </summary>
        /// <param name="privateNetworkFields">List of Private Network Fields</param>
        /// <returns>List of private netwok Ids as int.</returns>
        public List<int> GetPrivateNetworkIds(List<Dictionary<string, List<IScreenField>>> privateNetworkFields)
        {
            // Null outer lists, dictionaries and field lists are skipped. Every field is cast to
            // IPrivateNetworkScreenField, which throws InvalidCastException for other types. The
            // lazy Where drops repeats even within one list, so ids 3, 3, 7 give [3, 7].
            var privateNetworkIds = new List<int>();
            if (privateNetworkFields != null)
            {
                foreach (var getPrivateNetworkField in privateNetworkFields)
                {
                    if (getPrivateNetworkField != null)
                    {
                        foreach (var screenField in getPrivateNetworkField)
                        {
                            if (screenField.Value != null)
                            {
                                foreach (var fieldList in
                                    screenField.Value.Cast<IPrivateNetworkScreenField>()
                                        .Where(fieldList => !privateNetworkIds.Contains(fieldList.PrivateNetworkId)))
                                {
                                    privateNetworkIds.Add(fieldList.PrivateNetworkId);
                                }
                            }
                        }
                    }
                }
            }
            return privateNetworkIds;
        }

        internal IEnumerable<NetworkDefinedFields> privateNetworkIds { get; private set; }
    }
}
