/*
 * Manages savings groups on the device: local saving, listing and deleting, download handling for
 * the sync service, dataset lookups and the GPS location setting. On download, SaveDownloadedAsync
 * first runs PreSaveCallback over the received groups. That pass copies deletion flags, statuses
 * and matching local ids down the tree. It then walks groups, cycles, group-data rows and their
 * field rows, and writes each newer record through CommitDownLoadRecord. The newVersions list
 * collects every record written during that walk, so it has to be reset before the walk starts.
 * Many calls are forced to run synchronously through AsyncHelper.RunSync, and services are
 * resolved on each call rather than held in fields.
 */
namespace Alnetor.Core.Services.SavingsGroups
{
    using RENNOTIA.Mobile.DatabaseLib.Enums;
    using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
    using System;
    using System.Linq;
    using Syncing;
    using Syncing.DownSync;
    using Alnetor.Core.Database.Models.SavingsGroups;
    using System.Collections.Generic;
    using Syncing.UpSync;
    using System.Threading.Tasks;
    using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
    using DataTransferObjects.Onboarding;
    using DataTransferObjects.SavingsGroups;
    using Alnetor.Core.Services.Database.Persistance;
    using Services.SavingsGroups.DatasetManipulation.CycleGroupData;
    using Alnetor.Core.InversionOfControl;
    using Enums.Screens;
    using Services.SavingsGroups.DatasetManipulation.Cycles;
    using Config;
    using MvvmCross.Platform;
    using Database;
    using Settings;
    using Alnetor.Core.Database;
    using Alnetor.Core.Database.Models.Settings;
    using PlatformFunctionality;
    using Enums;
    using Logging;
    using System.Collections.ObjectModel;
    using Alnetor.Core.ViewModels.SavingsGroups;
    /// <summary>
    /// Acts both as the app-facing group service and as the download provider handed to the sync
    /// service, which reads the endpoint, paging values and DTO type from the members below.
    /// </summary>
    internal class SavingsGroupService : ServicesBase, ISavingsGroupService, IDownSyncProvider
    {
        public async Task DownloadDataAsync(ISyncStateListener syncStateListener)
        {
            // Passes this instance as the provider, so the download uses this class's endpoint,
            // row counts and save callbacks, with the single listener wrapped in a list.
            await Resolver.Resolve<ISyncService>().DownloadAsync<SavingsGroupsDto, SavingsGroup>(this, new List<ISyncStateListener> { syncStateListener });
        }
        public async Task SaveAsync(SavingsGroup group, bool isServerRecord = false)
        {
            // A GroupNo of 0 means no number has been assigned yet; the next value comes from the
            // database service for the GroupNo column of this group's table.
            if (group.GroupNo == 0)
            {
                group.GroupNo = await Resolver.Resolve<IDatabaseService>()
                    .GetNextNegativeNumber(group.TableName, "GroupNo");
            }

            // The nested saver receives a one-item list; isServerRecord is passed through
            // unchanged.
            await Resolver.Resolve<INestedObjectsSaverService>().SaveAsync(new List<SavingsGroup> { group },
                isServerRecord: isServerRecord);
        }

        public async Task<List<ISavingsGroup>> GetAllProjectGroupsAsync()
        {
            var groups = await DatabaseService.GetAllAsync<SavingsGroup>();
            // Three outcomes: null from the database gives null, an empty table gives an empty
            // list, otherwise deleted groups are dropped and the rest sorted by GroupNo. For
            // example, groups numbered -2, 5 and -7 with 5 deleted come back as -7, -2.
            return groups == null ? null : groups.Count == 0 ? new List<ISavingsGroup>() :
                groups.Where(b => !b.IsDeleted).OrderBy(a => a.GroupNo).ToArray()

                .ToList<ISavingsGroup>();
        }

        public async Task<bool> GroupsExistInDb()
        {
            
            try
            {
                var savingsGroups = await GetAllProjectGroupsAsync();
                // A null list makes the null-conditional yield null, and null > 0 is false, so a
                // missing table reads as no groups.
                return savingsGroups?.Count > 0;
            }
            catch (Exception exception)
            {
                Resolver.Resolve<ILoggingService>()
                    .Error(exception, true);
                // The error is logged and then rethrown, so callers still see the failure.
                throw;
            }
        }
        public List<SyncRecordInfo> GetSyncRecords(List<IDbModelsBase> recordsToSync)
        {
            // Null or empty input returns null, not an empty list.
            if (recordsToSync == null || recordsToSync.Count == 0)
                return null;
            var records = new List<SyncRecordInfo>();
            foreach (var record in recordsToSync)
            {
                // Each record is cast directly, so any record that is not a SavingsGroup throws
                // InvalidCastException.
                var group = (SavingsGroup)record;
                var statusTexts = new SyncRecordInfo.SyncStatusGroupingTexts()
                {
                    UnSyncedGroupingText = AppResources.SyncGroupsReadyForUploadTitle,
                    FailedSyncGroupingText = AppResources.SyncGroupsFailedTitle,
                    SuccessfullySyncedGroupingText = AppResources.SyncGroupsCompletedTitle
                };
                // Each entry links to the group listing view model and shows the group name and
                // group number as display pairs.
                records.Add(new SyncRecordInfo(record, typeof(SavingsGroupListingViewModel), statusTexts)
                    .AddDisplayInfo(AppResources.SyncInfoGroupName, group.GroupName)
                    .AddDisplayInfo(AppResources.SyncInfoGroupNumber, group.GroupNo));
            }

            return records;
        }

        public string DownloadApiEndPoint
        {
            get { return "LegacyGroups/getGroupData/v2"; }
        }

        /// <summary>
        /// Returns true only when the result is a SavingsGroupsDto whose Groups list exists and
        /// holds at least one group; a wrong type, a null list or an empty list all return false.
        /// </summary>
        public bool DownloadSucceeded(IDtoBase downloadResult)
        {
            var savingsGroup = downloadResult as SavingsGroupsDto;
            if (savingsGroup?.Groups == null)
                return false;
            return savingsGroup.Groups.Count > 0;
        }

        public int DownloadRecordsOffSet
        {
            get { return 0; }
        }

        public int DownloadRowsCount
        {
            get { return 200; }
        }

        public Type DtoType
        {
            get { return typeof(SavingsGroupsDto); }
        }

        public bool SavesSelf
        {
            get { return true; }
        }

        public async Task SaveDownloadedAsync(IDtoBase downloadResult)
        {
            // Reset before anything is committed, because CommitDownLoadRecord appends to this
            // list and would fail on null.
            newVersions = new List<IDbModelsBase>();
            var parentEntities = ((SavingsGroupsDto)downloadResult).Groups;

            // Runs before the null check and before any commit, so deletion flags, propagated
            // statuses and reused field ids are already set when records are written.
            PreSaveCallback(parentEntities);
            if (parentEntities == null)
                return;
            foreach (var entity in parentEntities)
            {
                // Cycles are still visited when the group itself is not newer, so a newer cycle
                // under an unchanged group is still saved.
                if (isRecordNewer(entity))
                {
                    await CommitDownLoadRecord(entity);
                }
                if (entity.Cycles == null)
                    continue;
                foreach (var cycle in entity.Cycles)
                {
                    if (isRecordNewer(cycle))
                    {
                        await CommitDownLoadRecord(cycle);
                    }
                    if (cycle.GroupData == null)
                        continue;
                    foreach (var row in cycle.GroupData)
                    {
                        // Field rows are committed only inside this branch, so UDF, SDF and NDF
                        // rows are skipped when their parent group-data row is not newer.
                        if (isRecordNewer(row))
                        {
                            await CommitDownLoadRecord(row);

                            ICycleGroupDataService
                                cgdService = MvvmCross.Platform.Mvx.Resolve<ICycleGroupDataService>();

                            if (row.UdfData != null)
                                foreach (var udfRow in row.UdfData)
                                {
                                    // Looks up an existing local field for the same group-data and
                                    // field id, including deleted rows, so its server id is reused
                                    // before the commit.
                                    var result = await cgdService.GetDFFieldByGroupDataIdAndFieldIdAsync(udfRow.GroupDataId, udfRow.FieldId, (int)ScreenType.Udf, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                                    if (result != null)
                                        udfRow.IdOnServer = result.IdOnServer;
                                    await CommitDownLoadRecord(udfRow);
                                }
                            if (row.SdfData != null)
                                foreach (var sdfRow in row.SdfData)
                                {
                                    var result = await cgdService.GetDFFieldByGroupDataIdAndFieldIdAsync(sdfRow.GroupDataId, sdfRow.FieldId, (int)ScreenType.Sdf, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                                    if (result != null)
                                        sdfRow.IdOnServer = result.IdOnServer;
                                    await CommitDownLoadRecord(sdfRow);
                                }
                            if (row.NdfData != null)
                                foreach (var ndfRow in row.NdfData)
                                {
                                    // Network-defined fields are matched on private network id as
                                    // well as group-data id and field id.
                                    var result = await cgdService.GetNetworkDefinedFieldByPnIdGroupDataIdAndFieldIdAsync(ndfRow.PrivateNetworkId, ndfRow.GroupDataId, ndfRow.FieldId, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                                    if (result != null)
                                        ndfRow.IdOnServer = result.IdOnServer;
                                    await CommitDownLoadRecord(ndfRow);
                                }
                        }
                    }
                }
            }
        }

        public List<int> GetReceivedIds(IDtoBase downloadResult)
        {
            // Returns null for any result that is not a SavingsGroupsDto; otherwise it returns the
            // server id of every received group, in order.
            if (!(downloadResult is SavingsGroupsDto savingsGroups))
                return null;
            return savingsGroups.Groups.Select(a => a.IdOnServer).ToList();
        }

        public Type ModelType
        {
            get { return typeof(SavingsGroup); }
        }

        /// <summary>
        /// Holds the records written by CommitDownLoadRecord during the current SaveDownloadedAsync
        /// run.
        /// </summary>
        public List<IDbModelsBase> newVersions
        {
            get;
            set;
        }

        /// <summary>
        /// Mutates the downloaded tree in place before it is saved. A group or row whose
        /// SystemStatus is Deleted gets IsDeleted set. Each field row takes its parent row's
        /// SystemStatus and, when the row is deleted, its IsDeleted. A field whose IdOnServer is -1
        /// gets the server id of a matching local record if one exists. Cycle statuses are not
        /// examined.
        /// </summary>
        public void PreSaveCallback(object parent)
        {
            // The parent object must be a List<SavingsGroup>; a null list skips the whole pass.
            var entities = (List<SavingsGroup>)parent;
            if (entities != null)
            {

                foreach (var entity in entities)
                {
                    if (entity.SystemStatus == (int)SystemStatuses.Deleted)
                    {
                        entity.IsDeleted = true;
                    }
                    if (entity.Cycles != null)
                    {
                        foreach (var cycle in entity.Cycles)
                        {
                            if (cycle.GroupData != null)
                            {
                                foreach (var row in cycle.GroupData)
                                {
                                    if (row.SystemStatus == (int)SystemStatuses.Deleted)
                                    {
                                        row.IsDeleted = true;
                                    }

                                    //populating udf status
                                    if (row.UdfData != null)
                                    {
                                        foreach (var udfRow in row.UdfData)
                                        {
                                            udfRow.SystemStatus = row.SystemStatus;
                                            if (udfRow.IdOnServer == -1)
                                            {
                                                SetIdOnServerForExistingStandardDefinedField(udfRow);
                                            }

                                            if (row.SystemStatus == (int)SystemStatuses.Deleted)
                                            {
                                                udfRow.IsDeleted = row.IsDeleted;
                                            }

                                            udfRow.ScreenTypeEnum = ScreenType.Udf;
                                        }
                                    }
                                    //populating sdf status
                                    if (row.SdfData != null)
                                    {
                                        foreach (var sdfRow in row.SdfData)
                                        {
                                            sdfRow.SystemStatus = row.SystemStatus;
                                            // SDF rows get their GroupDataId from the parent row
                                            // before the lookup below, so the lookup matches on
                                            // the parent's server id.
                                            sdfRow.GroupDataId = row.IdOnServer;
                                            // -1 marks a field with no server id yet; a local
                                            // record with the same FieldId and GroupDataId
                                            // supplies one.
                                            if (sdfRow.IdOnServer == -1)
                                            {
                                                SetIdOnServerForExistingStandardDefinedField(sdfRow);
                                            }
                                            if (row.SystemStatus == (int)SystemStatuses.Deleted)
                                            {
                                                sdfRow.IsDeleted = row.IsDeleted;
                                            }

                                            sdfRow.ScreenTypeEnum = ScreenType.Sdf;

                                        }
                                    }

                                    //populating ndf status
                                    if (row.NdfData != null)
                                    {
                                        foreach (var ndfRow in row.NdfData)
                                        {
                                            ndfRow.SystemStatus = row.SystemStatus;
                                            if (ndfRow.IdOnServer == -1)
                                            {
                                                SetIdOnServerrForExistingNetworkDefinedFields(ndfRow);
                                            }

                                            if (row.SystemStatus == (int)SystemStatuses.Deleted)
                                            {
                                                ndfRow.IsDeleted = row.IsDeleted;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Runs the database lookup synchronously. When no match is found, the current IdOnServer
        /// is kept. Any exception is caught and the field is left unchanged.
        /// </summary>
        private void SetIdOnServerForExistingStandardDefinedField(StandardDefinedField screenField)
        {
            try
            {
                var record = AsyncHelper.RunSync(async () =>
                    await MvvmCross.Platform.Mvx.Resolve<IDatabaseService>().GetSingleAsync<StandardDefinedField>(
                        CriteriaBuilder.New()
                            .Add("FieldId",
                                screenField.FieldId, ConjunctionsEnum.And)
                            .Add("GroupDataId",
                                screenField.GroupDataId, ConjunctionsEnum.And))
                );


                screenField.IdOnServer = record != null ? record.IdOnServer : screenField.IdOnServer;

            }
            catch (Exception exception)
            {
                var message = exception.Message;
            }
        }

        /// <summary>
        /// Keeps only the most recently modified non-deleted dataset across all of the group's
        /// cycles and deletes the rest. The work runs on Task.Run and is not awaited, so this
        /// returns before any deletion happens.
        /// </summary>
        public void HideOlderDatasets(int groupId)
        {
            Task.Run(async () =>
            {
                var cycles = await Resolver.Resolve<ICyclesService>().GetGroupCyclesAsync(groupId);
                List<CycleGroupData> cycleGroupDatas = new List<CycleGroupData>();

                foreach (var cycle in cycles)
                {
                    List<CycleGroupData> rows = await Resolver.Resolve<ICycleGroupDataService>().GetCycleGroupDatas(cycle.IdOnServer, DatabaseQueryFlags.NotDeleted);
                    cycleGroupDatas.AddRange(rows);
                }
                cycleGroupDatas = cycleGroupDatas.OrderByDescending(a => a.Modified).ToList();

                // Starting at index 1 preserves element 0, the newest after the descending sort.
                // For example, datasets modified at 09:00, 11:00 and 10:00 sort as 11:00, 10:00,
                // 09:00, and only the 11:00 one survives.
                for (int cycle = 1; cycle < cycleGroupDatas.Count; cycle++)
                {
                    await DatabaseService.DeleteAsync<CycleGroupData>(cycleGroupDatas[cycle].Id);
                }
            });
        }
        public void UpdateDatasetsCycleWithNewGroupId(SavingsGroup group, int newGroupId)
        {
            // Cycles are found by the group's current IdOnServer, then each is given newGroupId
            // and saved synchronously, one at a time.
            foreach (var cycle in AsyncHelper.RunSync(async () => await Resolver.Resolve<ICyclesService>().GetGroupCyclesAsync(group.IdOnServer)))
            {
                cycle.GroupId = newGroupId;
                AsyncHelper.RunSync(async () => await DatabaseService.SaveAsync<Cycle>(cycle));
            }
        }
        /// <summary>
        /// Saves a group received from the server. If a local record with the same IdOnServer
        /// exists, its local Id is reused so the save updates it instead of adding a second row.
        /// </summary>
        public async Task PersistAsync(SavingsGroup group)
        {
            var dbRecord = await DatabaseService.GetSingleAsync<SavingsGroup>(
                CriteriaBuilder.New().Add("IdOnServer", group.IdOnServer, ConjunctionsEnum.And));

            if (dbRecord != null)
                group.Id = dbRecord.Id;

            // Set before saving so the stored record is flagged as synced.
            group.IsSynced = true;

            await DatabaseService.SaveAsync(group);
        }


        #region Async Validations

        /// <summary>
        /// Returns Valid for every call.
        /// </summary>
        public ValidState GroupValidState()
        {
            return ValidState.Valid;
        }
        #endregion

        /// <summary>
        /// Deletes a local group found by number in the given list, then saves its cycles through
        /// the nested saver with each model marked deleted.
        /// </summary>
        public async Task<bool> DeleteAsync(int groupNo, List<ISavingsGroup> groups)
        {
            INestedObjectsSaverService nestedObjectsSaverService = Ioc.Resolve<INestedObjectsSaverService>();
            ICyclesService cyclesService = Ioc.Resolve<ICyclesService>();
            SavingsGroup group = null;
            // Only group numbers of zero or below can be deleted; any positive number throws
            // before the list is examined.
            if (groupNo > 0)
                throw new Exception("Groups with GroupNo > 0 cannot be deleted");

            if (groups == null)
                throw new InvalidOperationException("Invalid parameter, groups cannot be null.");
            // The first group in the list with a matching GroupNo is used; a missing match throws
            // below.
            foreach (ISavingsGroup savingsGroup in groups)
            {
                if (savingsGroup.GroupNo == groupNo)
                {
                    group = (SavingsGroup)savingsGroup;
                    break;
                }
            }
            
            if (group == null)
                throw new Exception(string.Format("Group with group number {0} could not be found", groupNo)  );
            List<Cycle> cycles = new List<Cycle>();
            cycles = await cyclesService.GetGroupCyclesAsync(group.IdOnServer);

            // Called on every cycle before the delete; its return value is not used.
            foreach (Cycle cycle in cycles)
                cyclesService.GetCycleRecords(cycle);

            bool isDeleted = await DatabaseService.DeleteAsync<SavingsGroup>(group.Id);
            // Cycles are marked deleted only when the group delete reports success and at least
            // one cycle exists.
            if (isDeleted &&cycles.Count > 0 )
                await nestedObjectsSaverService.SaveAsync(cycles, group, preSaving: PreSaveAction);
            return isDeleted;
        }

        /// <summary>
        /// Passed to the nested saver as its preSaving action, so each model it is given is flagged
        /// IsDeleted.
        /// </summary>
        void PreSaveAction(DbModelsBase model)
        {
            model.IsDeleted = true;
        }

        public async Task<SavingsGroup> GetGroupByGroupNumber(int groupNo)
        {
            // Matches on GroupNo only, with no query flags passed here.
            return await DatabaseService.GetSingleAsync<SavingsGroup>(
                CriteriaBuilder.New().Add("GroupNo", groupNo, ConjunctionsEnum.And));
        }

        /// <summary>
        /// By default deleted groups are excluded; pass other flags to include them.
        /// </summary>
        public async Task<SavingsGroup> GetGroupById(int idOnServer, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            return await DatabaseService.GetSingleAsync<SavingsGroup>(
                CriteriaBuilder.New().Add("IdOnServer", idOnServer, ConjunctionsEnum.And),
                flags);
        }

        public void PostSaveCallback(object dto)
        {

        }

        private void SetIdOnServerrForExistingNetworkDefinedFields(NetworkDefinedFields screenField)
        {
            try
            {
                var record = AsyncHelper.RunSync(async () =>
                    await MvvmCross.Platform.Mvx.Resolve<IDatabaseService>().GetSingleAsync<NetworkDefinedFields>(
                        CriteriaBuilder.New()
                            .Add("FieldId",
                                screenField.FieldId, ConjunctionsEnum.And)
                            .Add("GroupDataId",
                                screenField.GroupDataId, ConjunctionsEnum.And))
                );


                screenField.IdOnServer = record != null ? record.IdOnServer : screenField.IdOnServer;
            }
            catch (Exception exception)
            {
                var message = exception.Message;
            }
        }

        /// <summary>
        /// Finds the local copy by server id and asks the sync rules whether the downloaded version
        /// should replace it; a missing local copy is passed on as null.
        /// </summary>
        bool isRecordNewer(IDbModelsBase dbmodel)
        {
            DbModelsBase newerVersion = dbmodel as DbModelsBase;
            IDbModelsBase localVersion = Resolver.Resolve<IDownloadService>()
                .getLocalRecordByServerId(newerVersion);

            return Resolver.Resolve<ISyncRulesService>().RecordIsNewer(newerVersion, localVersion, true);
        }

        /// <summary>
        /// Writes one downloaded record if it is newer. The newVersions list must already be set,
        /// as SaveDownloadedAsync does.
        /// </summary>
        public async Task CommitDownLoadRecord(IDbModelsBase dbmodel)
        {
            if (isRecordNewer(dbmodel))
            {
                DbModelsBase newerVersion = dbmodel as DbModelsBase;
                IDbModelsBase localVersion = Resolver.Resolve<IDownloadService>()
                    .getLocalRecordByServerId(newerVersion);
                // An existing local copy gives its Id and SyncId, so the save overwrites that row.
                if (localVersion != null)
                {
                    newerVersion.Id = localVersion.Id;
                    newerVersion.SyncId = localVersion.SyncId;
                }

                else
                {
                    newerVersion.Id = new Guid();
                    newerVersion.SyncId = new Guid();
                }


                newerVersion.IsSynced = true;
                // Modified and ServerTimeStamp are both set to the same current UTC time, so the
                // saved record shows no local change after its server stamp.
                newerVersion.Modified = DateTime.UtcNow;
                newerVersion.ServerTimeStamp = newerVersion.Modified;
                await DatabaseService.SaveAsync<DbModelsBase>(newerVersion);
                newVersions.Add(newerVersion);
            }

        }

        public void AddGpsSettings(string settingName, object value)
        {
            ISettingsService settingsService = MvvmCross.Platform.Mvx.Resolve<ISettingsService>();
            // Writes the setting synchronously, blocking until the settings service finishes.
            AsyncHelper.RunSync(async () => await settingsService.WriteAsync(settingName, value));
        }

        public Setting GetLocationAllowedSetting()
        {
            ISettingsService settingsService = MvvmCross.Platform.Mvx.Resolve<ISettingsService>();
            return AsyncHelper.RunSync(async () => await settingsService.ReadAsync(SettingKeys.AllowGPSLocation));
        }

        public bool SystemVersionAllowRuntimePermission()

        {

            IPlatformFunctionalityService platformFunctionalityService
                = MvvmCross.Platform.Mvx.Resolve<IPlatformFunctionalityService>();

            // iOS and other platforms pass different version arguments to the same system version
            // check.
            if (platformFunctionalityService.Platform == Platforms.iOS)
            {
                return platformFunctionalityService.CheckSystemVersion(8, 1);
            }

            return platformFunctionalityService.CheckSystemVersion(23, 1);
        }
        /// <summary>
        /// Returns the stored location setting. If none is stored and the system version check
        /// passes, it first creates the setting with value "1" and writes it. If none is stored and
        /// the check fails, it returns null.
        /// </summary>
        public Setting AllowGroupLocation()
        {
            Setting setting = GetLocationAllowedSetting();
            var value = SystemVersionAllowRuntimePermission();

            if (setting == null && SystemVersionAllowRuntimePermission())
            {
                setting = new Setting();

                setting.Name = SettingKeys.AllowGPSLocation;

                setting.Value = "1";
                AddGpsSettings(setting.Name, setting.Value);
            }
            return setting;
        }

        /// <summary>
        /// Returns an empty collection when no group has this number or the group has no cycles.
        /// Otherwise it returns each cycle's non-deleted datasets, newest CollectionDate first
        /// within each cycle, with cycles in the order the service returns them.
        /// </summary>
        public async Task<ObservableCollection<ICycleGroupData>> GetDatasets(int grpNo)
        {
            var observableCollection = new ObservableCollection<  ICycleGroupData>();
            SavingsGroup group = await GetGroupByGroupNumber(grpNo);

            if (group == null)
                return observableCollection;
            var cycles=await MvvmCross.Platform.Mvx.Resolve<ICyclesService>().GetGroupCyclesAsync(group.IdOnServer);
            if (cycles==null || cycles.Count==0)
                return observableCollection;
            foreach(var cycle in cycles)
            {
                // This also replaces each cycle's GroupData with the freshly loaded rows.
                cycle.GroupData = await MvvmCross.Platform.Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDatas(cycle.IdOnServer, DatabaseQueryFlags.NotDeleted);
                if (cycle.GroupData?.Count > 0)
                   foreach (var dataset in cycle.GroupData.OrderByDescending(g=>g.CollectionDate))
                        observableCollection.Add( dataset);
            }
            
            return observableCollection;
        }
        /// <summary>
        /// Blocks on GetDatasets and reports whether it returned at least one dataset.
        /// </summary>
        public bool HasDatasets(int grpNo)
        {
            return AsyncHelper.RunSync(async () => await GetDatasets(grpNo) ).Count>0;
        }
    }
}
