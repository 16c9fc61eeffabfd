/*
 * Gathers unsynced savings-group cycles, with their dataset (group data) and its field lists,
 * builds an upload payload for each, and reconciles server ids after the upload. GetUnsyncedAsync
 * finds unsynced fields, group data and cycles. Fields are grouped under their group data, each
 * group data is attached as the single GroupData entry of its cycle, and every cycle becomes a
 * SyncRecordInfo with display rows. GetPayloadAsync maps one such cycle to a CycleUploadDto and
 * reads only GroupData[0]. After the server replies, PostSyncTasksAsync writes returned ids onto
 * the cycle, group data and matching sdf rows, UpdateChildIds repoints children from old to new
 * ids, and SaveAsync persists the cycle.
 */
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData;
using System;
using System.Threading.Tasks;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.Enums.Screens;
using System.Collections.Generic;
using System.Linq;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Extensions;

namespace Alnetor.Core.Services.Syncing.UpSync.SyncServices
{
    /// <summary>
    /// Dataset upload provider: it supplies unsynced cycle records and their payloads to the upload
    /// service, then applies the server's id mapping back onto those records.
    /// </summary>
    [Obsolete("Transferred to testable Synchronization namespace")]
    class DatasetsUpSyncService : ServicesBase, IDatasetsUpSyncService
    {
        /// <summary>
        /// The record is cast with as, so a record that is not a Cycle reaches MakeUploadDto as
        /// null. Nothing is awaited, so the task completes synchronously.
        /// </summary>
        [Obsolete]
        public async Task<object> GetPayloadAsync(SyncRecordInfo syncRecord)
        {
            return MakeUploadDto(syncRecord.Record as Cycle);
        }

        /// <summary>
        /// Order matters: PrepareDatasetForUpload creates uploadDto.GroupData, and the three field
        /// steps then write into uploadDto.GroupData[0]. Running a field step first would find no
        /// GroupData list on the DTO.
        /// </summary>
        [Obsolete]
        private CycleUploadDto MakeUploadDto(Cycle cycle)
        {
            var uploadableCycle = PrepareCycleForUpload(cycle);
            PrepareDatasetForUpload(uploadableCycle, cycle.GroupData[0]);
            PrepareNDFForUpload(uploadableCycle, cycle.GroupData[0].NdfData);
            PrepareSDFForUpload(uploadableCycle, cycle.GroupData[0].SdfData);
            PrepareUDFForUpload(uploadableCycle, cycle.GroupData[0].UdfData);

            return uploadableCycle;
        }

        /// <summary>
        /// A null list leaves UdfData unset on the DTO, while an empty list produces an empty
        /// UdfData list. Each field's FieldId is sent as Id, next to its value and owning
        /// GroupDataId.
        /// </summary>
        [Obsolete]
        private void PrepareUDFForUpload(CycleUploadDto uploadDto, List<StandardDefinedField> udfData)
        {
            if (udfData == null)
            {
                return;
            }

            uploadDto.GroupData[0].UdfData = new List<UdfData>();
            foreach (var udf in udfData)
            {
                uploadDto.GroupData[0].UdfData.Add(new UdfData {
                    Value = udf.Value,
                    Id = udf.FieldId,
                    GroupDataId = udf.GroupDataId,
                });
            }
        }

        /// <summary>
        /// Same mapping as the udf step, plus GroupDataDataFieldId. PostSyncTasksAsync later
        /// matches an "sdf" result's OldId against that value to store the server-assigned id.
        /// </summary>
        [Obsolete]
        private void PrepareSDFForUpload(CycleUploadDto uploadDto, List<StandardDefinedField> sdfData)
        {
            if (sdfData == null)
            {
                return;
            }
            uploadDto.GroupData[0].SdfData = new List<SdfData>();
            foreach (var sdf in sdfData)
            {
                uploadDto.GroupData[0].SdfData.Add(new SdfData {
                    Value = sdf.Value,
                    Id = sdf.FieldId,
                    GroupDataId = sdf.GroupDataId,
                    GroupDataDataFieldId = sdf.GroupDataDataFieldId
                });
            }
        }

        /// <summary>
        /// Same shape as the sdf and udf steps, but each entry also carries PrivateNetworkId. A
        /// null list leaves NdfData unset.
        /// </summary>
        [Obsolete]
        private void PrepareNDFForUpload(CycleUploadDto uploadDto, List<NetworkDefinedFields> ndfData)
        {
            if (ndfData == null)
            {
                return;
            }

            uploadDto.GroupData[0].NdfData = new List<NdfData>();
            foreach (var ndf in ndfData)
            {
                uploadDto.GroupData[0].NdfData.Add(new NdfData {
                    Value = ndf.Value,
                    Id = ndf.FieldId,
                    PrivateNetworkId = ndf.PrivateNetworkId,
                    GroupDataId = ndf.GroupDataId,
                });
            }
        }

        /// <summary>
        /// Replaces uploadDto.GroupData with a one-element list, so only one dataset is ever sent
        /// per cycle. Nullable CreditLinkage and SavingsLinkage are sent as 0 when null.
        /// ServerTimeStamp travels as LastMasterRevisionUTCDatetime. Every date goes through
        /// ToApiUniversalFormat.
        /// </summary>
        [Obsolete]
        private void PrepareDatasetForUpload(CycleUploadDto uploadDto, CycleGroupData dataSet)
        {
            if (dataSet == null)
            {
                return;
            }

            uploadDto.GroupData = new List<DataSetUploadDto> {
                new DataSetUploadDto
                {
                    Id = dataSet.IdOnServer,
                    AttendingMembers = dataSet.AttendingMembers,
                    BankBalance = dataSet.BankBalance,
                    Cash = dataSet.Cash,
                    CollectionDate = dataSet.CollectionDate.ToApiUniversalFormat(),
                    Created = dataSet.Created.ToApiUniversalFormat(),
                    CreditLinkage = dataSet.CreditLinkage ?? 0M,
                    CycleDropouts = dataSet.CycleDropouts,
                    CycleId = dataSet.CycleId,
                    IsShareOut = dataSet.IsShareOut,
                    LastMasterRevisionUTCDatetime = dataSet.ServerTimeStamp.ToApiUniversalFormat(),
                    LoansAmount = dataSet.LoansAmount,
                    LoansCount = dataSet.LoansCount,
                    Modified = dataSet.Modified.ToApiUniversalFormat(),
                    IsDeleted = dataSet.IsDeleted,
                    PeriodId = dataSet.PeriodId,
                    RegisteredMembers = dataSet.RegisteredMembers,
                    RegisteredWomen = dataSet.RegisteredWomen,
                    SavingsAmount = dataSet.SavingsAmount,
                    SavingsLinkage = dataSet.SavingsLinkage ?? decimal.Zero,
                    ServerCreatedDate = dataSet.ServerCreatedDate.ToApiUniversalFormat(),
                    SystemStatus = dataSet.SystemStatus,
                    PropertyNow = dataSet.PropertyNow,
                    Dividend = dataSet.Dividend,
                    ExternalDebts = dataSet.ExternalDebts,
                    SocialFundBalance = dataSet.SocialFundBalance,
                    WriteOffs = dataSet.WriteOffs
                }
            };
        }

        /// <summary>
        /// Maps the cycle's scalar fields only; GroupData is left for PrepareDatasetForUpload. The
        /// local IdOnServer becomes Id, and ServerTimeStamp becomes LastMasterRevisionUTCDatetime.
        /// </summary>
        [Obsolete]
        private CycleUploadDto PrepareCycleForUpload(Cycle cycle)
        {
            CycleUploadDto cycleUploadDto = new CycleUploadDto {
                Id = cycle.IdOnServer,
                IsDeleted = cycle.IsDeleted,
                Created = cycle.Created.ToApiUniversalFormat(),
                CycleNumber = cycle.CycleNumber,
                DateSavingsStarted = cycle.DateSavingsStarted.ToApiUniversalFormat(),
                GroupId = cycle.GroupId,
                GroupStatus = cycle.GroupStatus,
                LastMasterRevisionUTCDatetime = cycle.ServerTimeStamp.ToApiUniversalFormat(),
                MembersAtStart = cycle.MembersAtStart,
                Modified = cycle.Modified.ToApiUniversalFormat(),
                MonitoredBy = cycle.MonitoredBy,
                PropertyAtStart = cycle.PropertyAtStart,
                SeedCapitalAtStart = cycle.SeedCapitalAtStart,
                ServerCreatedDate = cycle.ServerCreatedDate.ToApiUniversalFormat(),
            };

            return cycleUploadDto;
        }

        /// <summary>
        /// Runs synchronously despite its name. A response that is not a SyncingDto, or that has no
        /// UploadResults, changes nothing. Each result is routed by EntityType: "cycle" and
        /// "group-data" overwrite IdOnServer, and "sdf" updates the first sdf whose
        /// GroupDataDataFieldId equals OldId. Any other type is skipped. Example: a result with
        /// EntityType "sdf", OldId 7 and NewId 812 turns the sdf holding 7 into 812.
        /// </summary>
        [Obsolete("Transferred")]
        public void PostSyncTasksAsync<TResponse>(SyncRecordInfo syncRecord, TResponse response)
        {
            var results = (response as SyncingDto)?.UploadResults;

            if(results == null)
            {
                return;
            }

            foreach(var uploadResult in results)
            {
                if(uploadResult.EntityType == "cycle")
                {
                    (syncRecord.Record as Cycle).IdOnServer = uploadResult.NewId;
                    continue;
                }

                if(uploadResult.EntityType == "group-data")
                {
                    (syncRecord.Record as Cycle).GroupData[0].IdOnServer = uploadResult.NewId;
                    continue;
                }

                if(uploadResult.EntityType == "sdf")
                {
                    // When no sdf carries OldId the result is ignored, and when several do, only
                    // the first is updated.
                    var sdf = (syncRecord.Record as Cycle).GroupData[0].SdfData.FirstOrDefault(a => a.GroupDataDataFieldId == uploadResult.OldId);
                    if(sdf != null)
                    {
                        sdf.GroupDataDataFieldId = uploadResult.NewId;
                    }
                    continue;
                }
            }

        }

        /// <summary>
        /// Repoints references in memory after the server assigns new ids. A "cycle" result moves
        /// group data rows to the new cycle id. A "group-data" result sets the new GroupDataId on
        /// every sdf, udf and ndf of GroupData[0]. The null-conditional chains pass null when the
        /// cycle, its GroupData or a field list is missing, and the helpers treat null as nothing
        /// to do.
        /// </summary>
        public async Task UpdateChildIds<TResponse>(TResponse response, SyncRecordInfo syncRecord)
        {
            var results = (response as SyncingDto)?.UploadResults;

            if (results == null)
            {
                return;
            }

            foreach (var uploadResult in results)
            {
                if (uploadResult.EntityType == "cycle")
                {
                    var cycle = (syncRecord.Record as Cycle);
                    await UpdateChildDatasetIdsAsync(uploadResult.OldId, uploadResult.NewId, cycle?.GroupData?[0]);
                    continue;
                }

                if (uploadResult.EntityType == "group-data")
                {
                    var cycle = (syncRecord.Record as Cycle);
                    UpdateChildStandardFieldIds(uploadResult.OldId, uploadResult.NewId, cycle?.GroupData?[0]?.SdfData);
                    UpdateChildStandardFieldIds(uploadResult.OldId, uploadResult.NewId, cycle?.GroupData?[0]?.UdfData);
                    UpdateChildNetworkFieldIds(uploadResult.OldId, uploadResult.NewId, cycle?.GroupData?[0]?.NdfData);
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns an empty list when no cycle qualifies. Each cycle becomes a SyncRecordInfo bound
        /// to SavingsGroupListingViewModel with three status grouping texts. Its display rows are
        /// the group name, the GroupData[0] collection date formatted dd/MM/yyyy, and a not-synced
        /// status.
        /// </summary>
        [Obsolete]
        public async Task<List<SyncRecordInfo>> GetUnsyncedAsync()
        {
            List<SyncRecordInfo> unsyncedListing = new List<SyncRecordInfo>();
            var queryResults = await GetUnUploadedCyclesAsync();
            if (queryResults != null)
            {
                foreach (var cycle in queryResults)
                {
                    // recordInfos is another reference to unsyncedListing, not a copy, so adding
                    // to it grows the returned list.
                    List<SyncRecordInfo> recordInfos = unsyncedListing;
                    var info = new SyncRecordInfo(cycle, typeof(SavingsGroupListingViewModel), new SyncRecordInfo.SyncStatusGroupingTexts
                    {
                        UnSyncedGroupingText = AppResources.SyncDatasetsReadyForUploadTitle,
                        FailedSyncGroupingText = AppResources.SyncDatasetsFailedTitle,
                        SuccessfullySyncedGroupingText = AppResources.SyncDatasetsCompletedTitle,
                    });

                    var name = AppResources.GroupName;
                    var val = await GetDatasetNameAsync(cycle);
                    recordInfos.Add(info
                                        .AddDisplayInfo(name, val)
                                        .AddDisplayInfo(AppResources.SyncInfoCollectionDate, cycle.GroupData[0].CollectionDate.ToString("dd/MM/yyyy"))
                                        .AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced)
                                    );

                    // The last element is the entry added in this iteration, so each new record
                    // starts out in the unsynced grouping.
                    unsyncedListing[unsyncedListing.Count - 1].ActiveGroupingText = unsyncedListing[unsyncedListing.Count - 1].StatusGroupingTexts.UnSyncedGroupingText;
                }
            }

            return unsyncedListing;
        }

        /// <summary>
        /// Looks the group up with both deleted and non-deleted flags, so a deleted group still
        /// supplies its name. A missing group or name yields an empty string.
        /// </summary>
        [Obsolete]
        private async Task<string> GetDatasetNameAsync(Cycle cycle)
        {
            var group = await Resolver.Resolve<ISavingsGroupService>().GetGroupById(cycle.GroupId, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
            return group?.GroupName ?? string.Empty;
        }

        /// <summary>
        /// Endpoint path this provider reports for dataset uploads.
        /// </summary>
        [Obsolete]
        public string UploadApiEndpoint => "LegacyDataSet/SaveDataSet/v2";

        /// <summary>
        /// The uploaderInfo argument is not used. The records are re-queried through
        /// GetUnsyncedAsync and paired with this service as provider. SyncingDto is the response
        /// type, which matches the casts in PostSyncTasksAsync and UpdateChildIds.
        /// </summary>
        public async Task<List<SyncRecordInfo>> CallUploadAsync(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo)
        {
            var unsynced = await GetUnsyncedAsync();
            KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploadServer 
                = new KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>>(this, unsynced);

            return await Resolver.Resolve<IUploadService>().UploadAsync<SyncingDto>(uploadServer);
        }

        /// <summary>
        /// The record is cast to Cycle and handed to ICyclesService for persistence.
        /// </summary>
        public async Task SaveAsync(SyncRecordInfo syncRecordInfo)
        {
            var dataset = syncRecordInfo.Record as Cycle;

            await Resolver.Resolve<ICyclesService>().PersistAsync(dataset);
        }

        /// <summary>
        /// Starts from unsynced cycles, using an empty list when the service returns null. For each
        /// unsynced group data it finds the cycle whose IdOnServer equals the group data's CycleId,
        /// loading it from the database (deleted rows included) when it is not already in the list.
        /// GroupData is then replaced by a one-element list, so a cycle keeps only the last group
        /// data matched to it. Cycles whose GroupData is null or empty are dropped, and the rest
        /// are ordered by Modified, oldest first.
        /// </summary>
        [Obsolete("Moved")]
        private async Task<List<Cycle>> GetUnUploadedCyclesAsync()
        {
            var unSyncedCycles = await Resolver.Resolve<ICyclesService>().GetUnSyncedAsync();

            if (unSyncedCycles == null)
                unSyncedCycles = new List<Cycle>();

            var unSyncedGroupDatas = await GetUnSyncedGroupDatasAsync();
            foreach (var unUploadedGroupData in unSyncedGroupDatas)
            {
                var cycle = unSyncedCycles.FirstOrDefault(a => a.IdOnServer == unUploadedGroupData.CycleId);
                if (cycle == null)
                {
                    cycle = await DatabaseService.GetSingleAsync<Cycle>(CriteriaBuilder.New().Add("IdOnServer", unUploadedGroupData.CycleId), DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                    unSyncedCycles.Add(cycle);
                }

                cycle.GroupData = new List<CycleGroupData> { unUploadedGroupData };
            }
            return unSyncedCycles.Where(a => a.GroupData != null && a.GroupData.Count > 0).OrderBy(a => a.Modified).ToList();
        }

        /// <summary>
        /// Starts from unsynced group data and attaches ndf, then sdf, then udf fields. Attaching
        /// can pull in group data that is itself synced but owns unsynced fields, so the returned
        /// list, ordered by Modified, may be larger than the service's result.
        /// </summary>
        [Obsolete("Moved")]
        private async Task<List<CycleGroupData>> GetUnSyncedGroupDatasAsync()
        {
            var resultList = await Resolver.Resolve<ICycleGroupDataService>().GetUnSyncedCycleGroupDatasAsync();

            var ndfs = await GetUnSyncedNDFsAsync();
            await PopulateGroupDatasAsync(resultList, ndfs, ScreenType.Ndf);

            var sdfs = await GetUnSyncedSDFsAsync();
            await PopulateGroupDatasAsync(resultList, sdfs, ScreenType.Sdf);

            var udfs = await GetUnSyncedUDFsAsync();
            await PopulateGroupDatasAsync(resultList, udfs, ScreenType.Udf);

            return resultList.OrderBy(a => a.Modified).ToList();
        }

        /// <summary>
        /// This and the two wrappers that follow only fix the ScreenType passed to
        /// GetUnSyncedDataFieldsAsync.
        /// </summary>
        private async Task<List<DataFieldBase>> GetUnSyncedSDFsAsync()
        {
            var unSyncedFields = await GetUnSyncedDataFieldsAsync(ScreenType.Sdf);

            return unSyncedFields;
        }

        private async Task<List<DataFieldBase>> GetUnSyncedUDFsAsync()
        {
            var unSyncedFields = await GetUnSyncedDataFieldsAsync(ScreenType.Udf);

            return unSyncedFields;
        }

        private async Task<List<DataFieldBase>> GetUnSyncedNDFsAsync()
        {
            var unSyncedFields = await GetUnSyncedDataFieldsAsync(ScreenType.Ndf);

            return unSyncedFields;
        }

        /// <summary>
        /// Looks each field's owner up by IdOnServer == GroupDataId; SingleOrDefault throws if two
        /// entries share that id. A missing owner is loaded from the database (deleted rows
        /// included) and appended, so later fields of the same group data find it in the list.
        /// Field lists are created on first use, and the field is appended to the list that
        /// screenType selects.
        /// </summary>
        private async Task PopulateGroupDatasAsync(List<CycleGroupData> listOfCycleGroupDatas, List<DataFieldBase> listOfScreenFieldBases, ScreenType screenType)
        {
            foreach (var fieldBase in listOfScreenFieldBases)
            {
                var groupSource = listOfCycleGroupDatas.SingleOrDefault(a => a.IdOnServer == fieldBase.GroupDataId);
                if (groupSource == null)
                {
                    // If no row matches, groupSource stays null and the switch below dereferences
                    // it.
                    groupSource = await DatabaseService.GetSingleAsync<CycleGroupData>(CriteriaBuilder.New().Add("IdOnServer", fieldBase.GroupDataId), DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                    listOfCycleGroupDatas.Add(groupSource);
                }

                switch (screenType)
                {
                    case ScreenType.Sdf:
                        if (groupSource.SdfData == null) groupSource.SdfData = new List<StandardDefinedField>();
                        groupSource.SdfData.Add(fieldBase as StandardDefinedField);
                        break;

                    case ScreenType.Ndf:
                        if (groupSource.NdfData == null) groupSource.NdfData = new List<NetworkDefinedFields>();
                        groupSource.NdfData.Add(fieldBase as NetworkDefinedFields);
                        break;

                    case ScreenType.Udf:
                        if (groupSource.UdfData == null) groupSource.UdfData = new List<StandardDefinedField>();
                        groupSource.UdfData.Add(fieldBase as StandardDefinedField);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing when the id did not change or there is no group data. Otherwise every
        /// stored group data row with the old CycleId, except the one in hand (matched by
        /// IdOnServer) and including deleted rows, is rewritten and saved. The one in hand is
        /// updated in memory only. Example: oldId 5, newId 40 and IdOnServer 9 save rows with
        /// CycleId 5 and IdOnServer not 9 as CycleId 40, then set 40 on row 9 in memory.
        /// </summary>
        private async Task UpdateChildDatasetIdsAsync(int oldId, int newId, CycleGroupData cycleGroupData)
        {
            if (oldId == newId || cycleGroupData == null)
            {
                return;
            }

            var criteriaBuilder = CriteriaBuilder.New();
            criteriaBuilder.Add("CycleId", oldId);
            criteriaBuilder.Add("IdOnServer", cycleGroupData.IdOnServer, RENNOTIA.Mobile.DatabaseLib.Enums.ConjunctionsEnum.And, RENNOTIA.Mobile.DatabaseLib.Enums.Operators.NotEquals);
            var fieldsets = await DatabaseService.GetManyAsync<CycleGroupData>(criteriaBuilder, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);

            foreach (var field in fieldsets)
            {
                field.CycleId = newId;
                await DatabaseService.SaveAsync(field);
            }

            cycleGroupData.CycleId = newId;
        }

        /// <summary>
        /// Every field gets newId whatever GroupDataId it had before; oldId only serves to skip the
        /// unchanged case. Nothing is saved here.
        /// </summary>
        private void UpdateChildStandardFieldIds(int oldId, int newId, List<StandardDefinedField> dfs)
        {
            if(oldId == newId || dfs == null)
            {
                return;
            }

            foreach(var df in dfs)
            {
                df.GroupDataId = newId;
            }
        }

        /// <summary>
        /// Same rule as the standard-field version, applied to ndf rows and again without saving.
        /// </summary>
        private void UpdateChildNetworkFieldIds(int oldId, int newId, List<NetworkDefinedFields> ndfs)
        {
            if (oldId == newId || ndfs == null)
            {
                return;
            }

            foreach (var ndf in ndfs)
            {
                ndf.GroupDataId = newId;
            }
        }

        /// <summary>
        /// Two passes. First, unsynced fields of the type are queried and their distinct
        /// GroupDataIds collected in first-seen order. Second, every non-deleted field of each such
        /// group data is loaded, synced or not, so whole field sets are uploaded. Example: unsynced
        /// sdfs in groups 3, 3 and 8 give ids [3, 8] and all non-deleted sdfs of groups 3 and 8.
        /// Other screen types return an empty list. The result is ordered by Modified, oldest
        /// first.
        /// </summary>
        private async Task<List<DataFieldBase>> GetUnSyncedDataFieldsAsync(ScreenType screenType)
        {
            List<DataFieldBase> dataFields = new List<DataFieldBase>();
            switch (screenType)
            {
                case ScreenType.Ndf:
                    // Ndf rows have their own table, so no ScreenType filter is applied, unlike
                    // the sdf and udf queries.
                    var resultUnNdfSyncs = await DatabaseService.GetManyAsync<NetworkDefinedFields>(CriteriaBuilder.New(), DatabaseQueryFlags.Unsynced);
                    if (resultUnNdfSyncs?.Count > 0)
                    {
                        List<int> cycleGroupIds = new List<int>();
                        for (int i = 0; i < resultUnNdfSyncs.Count; i++)
                        {
                            if (!cycleGroupIds.Contains(resultUnNdfSyncs[i].GroupDataId))
                            {
                                cycleGroupIds.Add(resultUnNdfSyncs[i].GroupDataId);
                            }
                        }
                        foreach (var groupDataId in cycleGroupIds)
                        {
                            var resultNdfs = await this.DatabaseService.GetManyAsync<NetworkDefinedFields>(CriteriaBuilder.New()
                                .Add("GroupDataId", groupDataId), DatabaseQueryFlags.NotDeleted);
                            dataFields.AddRange(resultNdfs.Select(a => a as DataFieldBase));
                        }
                    }
                    break;
                case ScreenType.Sdf:
                // Sdf and udf share the StandardDefinedField table and are told apart only by the
                // ScreenType column, stored as the enum's int value, which both queries filter on.
                case ScreenType.Udf:
                    var resultSdfs = await this.DatabaseService.GetManyAsync<StandardDefinedField>(CriteriaBuilder.New()
                        .Add("ScreenType", (int)screenType), DatabaseQueryFlags.Unsynced);
                    if (resultSdfs?.Count > 0)
                    {
                        List<int> cycleGroupIds = new List<int>();
                        for (int i = 0; i < resultSdfs.Count; i++)
                        {
                            if (!cycleGroupIds.Contains(resultSdfs[i].GroupDataId))
                            {
                                cycleGroupIds.Add(resultSdfs[i].GroupDataId);
                            }
                        }
                        foreach (var groupDataId in cycleGroupIds)
                        {
                            var resultGroupSdfs = await this.DatabaseService.GetManyAsync<StandardDefinedField>(CriteriaBuilder.New()
                                .Add("ScreenType", (int)screenType).Add("GroupDataId", groupDataId), DatabaseQueryFlags.NotDeleted);
                            dataFields.AddRange(resultGroupSdfs.Select(a => a as DataFieldBase));
                        }
                    }
                    break;
            }
            return dataFields.OrderBy(a => a.Modified).ToList();
        }
    }
}
