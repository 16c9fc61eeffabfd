/*
 * Reads and writes savings-group cycles in the local database, linking each cycle to its group
 * data through the cycle's server id. GetLatestCycle chooses among a group's cycles by asking
 * GetLatestGroupData for each cycle's newest collection date. PersistAsync reuses the local row id
 * of any stored cycle with the same server id before saving, then passes each group-data record to
 * the cycle group data service. GetCycleRecords fills a cycle with its group data and their field
 * lists by blocking on asynchronous lookups, and the sync-record and dataset-name helpers build on
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database.Persistance;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.ViewModels.SavingsGroups;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles
{
    internal class CyclesService : ServicesBase, ICyclesService
    {
        public async Task<ICycle> GetLatestCycle(int groupId)
        {
            var savingsCycles = await DatabaseService.GetManyAsync<Cycle>(CriteriaBuilder
                .New()
                .Add("GroupId", groupId));

            // A group with no stored cycles gives null rather than an empty result.
            if (savingsCycles == null || savingsCycles.Count == 0)
                return null;

            // Starting at DateTime.MinValue lets any real collection date win the first
            // comparison. Cycles without group data are skipped, so if none of the group's cycles
            // has group data the result stays null.
            DateTime latestDate = DateTime.MinValue;
            Cycle latestCycle = null;

            foreach (var savingsCycle in savingsCycles)
            {
                // Group data is looked up by the cycle's IdOnServer, because PersistAsync stores
                // that value in each group-data record's CycleId.
                var cycleGroupData = await GetLatestGroupData(savingsCycle.IdOnServer);

                if (cycleGroupData == null)
                    continue;

                // The comparison is strict, so when two cycles' newest group data share the same
                // collection date, the cycle met first in the list is kept.
                if (latestDate >= cycleGroupData.CollectionDate)
                    continue;

                latestDate = cycleGroupData.CollectionDate;
                latestCycle = savingsCycle;
            }

            return latestCycle;
        }

        public async Task<ICycleGroupData> GetLatestGroupData(int cycleId)
        {
            var cycleGroupDatas = await DatabaseService.GetManyAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder
                .New()
                .Add("CycleId", cycleId));

            if (cycleGroupDatas == null || cycleGroupDatas.Count == 0)
                return null;

            // The record with the highest CollectionDate is returned. Because OrderByDescending is
            // a stable sort, ties go to the first matching record in query order.
            return cycleGroupDatas.OrderByDescending(a => a.CollectionDate).First();
        }

        public async Task<ICycle> GetCycleAsync(int idOnServer)
        {
            return await DatabaseService.GetSingleAsync<Cycle>(CriteriaBuilder.New().Add("IdOnServer", idOnServer));
        }

        /// <summary>
        /// The saver is resolved from the container on every access rather than held in a field.
        /// </summary>
        private INestedObjectsSaverService NestedObjectsSaver
        {
            get { return Ioc.Resolve<INestedObjectsSaverService>(); }
        }

        [Obsolete("Calls unmaintainable spaghetti. Use the saner 'SaveCycleDataAsync'")]
        public async Task SaveAsync(Cycle cycle)
        {
            await NestedObjectsSaver.SaveAsync(new List<Cycle> {cycle});
        }

        public async Task PersistAsync(Cycle cycle)
        {
            var mostRecentVersion = await GetCycleAsync(cycle.IdOnServer);

            // Copying the stored row's Id makes the save update that row instead of adding a
            // second row for the same server id.
            if (mostRecentVersion != null)
                cycle.Id = mostRecentVersion.Id;

            cycle.IsSynced = true;

            await DatabaseService.SaveAsync(cycle);

            var cycleGroupDataService = Resolver.Resolve<Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData.ICycleGroupDataService>();

            foreach (var groupData in cycle.GroupData)
            {
                // Each group-data record is linked by the cycle's server id, which is the key that
                // GetLatestGroupData and GetCycleRecords query on.
                groupData.CycleId = cycle.IdOnServer;
                await cycleGroupDataService.PersistAsync(groupData);
            }
        }

        public async Task<List<Cycle>> GetGroupCyclesAsync(int groupId)
        {
            return await DatabaseService.GetManyAsync<Cycle>(CriteriaBuilder.New().Add("GroupId", groupId));
        }

        private string GetDatasetName(Cycle cycle)
        {
            // The call blocks until the group lookup completes. Deleted and not-deleted flags are
            // combined so that a group marked deleted still supplies a name.
            var groupInfo = AsyncHelper.RunSync(async () =>
            {
                return await Resolver.Resolve<ISavingsGroupService>().GetGroupById(cycle.GroupId, DatabaseQueryFlags.NotDeleted|DatabaseQueryFlags.Deleted);
            });

            return $"{groupInfo.GroupName} - {groupInfo.GroupNo} - Cycle {cycle.CycleNumber}) ";
        }

        [Obsolete("REMOVE: Never used, never tested")]
        private List<SyncRecordInfo> GetSyncRecords(List<IDbModelsBase> recordsToSync)
        {
            if (recordsToSync == null || recordsToSync.Count == 0)
                return null;

            // Each input record is expanded through GetCycleRecords and labelled with the name
            // from GetDatasetName.
            var syncRecords = new List<SyncRecordInfo>();

            foreach (var record in recordsToSync)
            {
                var cycleRecords = GetCycleRecords(record);

                var syncGroupingTextsConfig = new SyncRecordInfo.SyncStatusGroupingTexts
                {
                    UnSyncedGroupingText = AppResources.SyncDatasetsReadyForUploadTitle,
                    FailedSyncGroupingText = AppResources.SyncDatasetsFailedTitle,
                    SuccessfullySyncedGroupingText = AppResources.SyncDatasetsCompletedTitle
                };

                syncRecords.Add(new SyncRecordInfo(
                    cycleRecords,
                    typeof (SavingsGroupListingViewModel),
                    syncGroupingTextsConfig).AddDisplayInfo(AppResources.Cycle, GetDatasetName(cycleRecords)));
            }

            return syncRecords;
        }

        public Cycle GetCycleRecords(IDbModelsBase dbModelsBase)
        {
            // The cast throws InvalidCastException if the record is not a Cycle.
            var cycle = (Cycle)dbModelsBase;
            // The flags also match deleted and unsynced rows, so the cycle is filled with every
            // stored group-data record, including those still waiting to upload.
            var cycleGroupData = AsyncHelper.RunSync(async () =>
            {
                return await MvvmCross.Platform.Mvx.Resolve<Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData.ICycleGroupDataService>()
                    .GetCycleGroupDatas(cycle.IdOnServer, DatabaseQueryFlags.NotDeleted|DatabaseQueryFlags.Deleted|DatabaseQueryFlags.Unsynced);
            });

            // When no group data is found, the cycle's existing GroupData is left unchanged.
            if (cycleGroupData != null && cycleGroupData.Count > 0)
            {
                cycle.GroupData = cycleGroupData;
                foreach (var data in cycleGroupData)
                {
                    var dataFields = AsyncHelper.RunSync(async () => await MvvmCross.Platform.Mvx.Resolve<Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData.ICycleGroupDataService>()
                        .GetCycleGroupDataStandardDfData(data.IdOnServer, DatabaseQueryFlags.NotDeleted|DatabaseQueryFlags.Deleted|DatabaseQueryFlags.Unsynced));

                    if (dataFields != null)
                    {
                        // A single field query is split by screen type into the UDF and SDF lists.
                        // Fields of any other screen type are put in neither list.
                        data.UdfData =
                            dataFields.Where(a => a.ScreenTypeEnum == Enums.Screens.ScreenType.Udf).ToList();
                        data.SdfData =
                            dataFields.Where(a => a.ScreenTypeEnum == Enums.Screens.ScreenType.Sdf).ToList();
                    }

                    var ndfData = AsyncHelper.RunSync(async () => await MvvmCross.Platform.Mvx.Resolve<Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData.ICycleGroupDataService>()
                        .GetCycleGroupDataNdfData(data.IdOnServer, DatabaseQueryFlags.NotDeleted|DatabaseQueryFlags.Deleted|DatabaseQueryFlags.Unsynced));
                    // NdfData is assigned even when the lookup returns null, replacing any earlier
                    // value.
                    data.NdfData = ndfData;
                }
            }


            return cycle;
        }

        #region Support methods

        public async Task<List<Cycle>> GetUnSyncedAsync()
        {
            // Empty criteria with the Unsynced flag ask for unsynced cycles across all groups.
            var cycles = await DatabaseService.GetManyAsync<Cycle>(CriteriaBuilder.New(),DatabaseQueryFlags.Unsynced);

            return cycles;
        }

        public async Task<List<IStandardDefinedField>> GetLatestStandardDataFields(int groupDataIdOnServer)
        {
            // GroupDataId is matched against the server id of the group-data record. Each result
            // is cast to the interface type to fit the declared return type.
            return (await DatabaseService.GetManyAsync<StandardDefinedField>(CriteriaBuilder
                    .New()
                    .Add("GroupDataId", groupDataIdOnServer)))
                    .Select(a => (IStandardDefinedField) a)
                    .ToList();
        }

        /// <summary>
        /// Works the same way as GetLatestStandardDataFields, but for network-defined field rows.
        /// </summary>
        public async Task<List<INetworkDefinedFields>> GetLatestPnsDataFields(int groupDataIdOnServer)
        {
            return (await DatabaseService.GetManyAsync<NetworkDefinedFields>(CriteriaBuilder
                    .New()
                    .Add("GroupDataId", groupDataIdOnServer)))
                    .Select(a => (INetworkDefinedFields)a)
                    .ToList();
        }

        #endregion
    }
}
