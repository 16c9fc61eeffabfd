/*
 * Collects savings groups that still need uploading and, after an upload, stores the group and
 * moves its cycles to the group's new server id. GetUnsyncedAsync wraps each pending group in a
 * SyncRecordInfo with the titles and display fields used to group it by sync status. SaveAsync
 * expects exactly one upload result for the group and passes it to UpdateChildCycles after
 * persisting.
 */
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Syncing.UpSync;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public class GroupsUploadDataHandler :IUploadDataHandler
    {
        public async Task<List<SyncRecordInfo>> GetUnsyncedAsync()
        {
            // The flags limit the query to groups that are not deleted and not yet synced.
            var unsyncedRecords = await Ioc.Resolve<IDatabaseService>()
                .GetManyAsync<SavingsGroup>(CriteriaBuilder.New(),
                    DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Unsynced);

            // A null query result is passed on as null, while an empty result gives an empty list.
            if (unsyncedRecords is null) return null;

            var syncRecordsInfoList = new List<SyncRecordInfo>();

            foreach (var record in unsyncedRecords)
            {
                // Null entries are skipped, so the list can be shorter than the query result.
                if (record is null) continue;

                syncRecordsInfoList.Add(new SyncRecordInfo(record, statusGroupingTexts: new SyncRecordInfo.SyncStatusGroupingTexts
                {
                    UnSyncedGroupingText = AppResources.SyncGroupsReadyForUploadTitle,
                    FailedSyncGroupingText = AppResources.SyncGroupsFailedTitle,
                    SuccessfullySyncedGroupingText = AppResources.SyncGroupsCompletedTitle,
                }).AddDisplayInfo(AppResources.GroupName, $"{record?.GroupName}")
                    .AddDisplayInfo(AppResources.SyncInfoGroupNumber, record?.GroupNo)
                     .AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced));

                // The index points at the entry just added. Every new entry starts under the
                // unsynced title with an Unknown upload result.
                syncRecordsInfoList[syncRecordsInfoList.Count - 1].ActiveGroupingText = syncRecordsInfoList[syncRecordsInfoList.Count - 1].StatusGroupingTexts.UnSyncedGroupingText;
                syncRecordsInfoList[syncRecordsInfoList.Count - 1].UploadResult = Enums.Syncing.UpsyncResult.Unknown;
            }

            return syncRecordsInfoList;
        }

        public async Task SaveAsync(SyncRecordInfo syncRecordInfo, List<UploadResult> uploadResults)
        {
            // Null input returns quietly, but an empty or oversized result list throws, because a
            // single group upload must produce exactly one result.
            if (syncRecordInfo is null) return;
            if (uploadResults is null) return;
            if (uploadResults.Count == 0) throw new Exception("No upload results found for group");
            if (uploadResults.Count > 1) throw new Exception("Too many results found for upload of group. Expected only one.");

            var group = syncRecordInfo.Record as SavingsGroup;
            await
                Ioc.Resolve<ISavingsGroupService>()
                   .PersistAsync(group);

            // Cycles are moved only after the group is persisted. If persisting throws, the cycles
            // keep referencing the old id.
            await UpdateChildCycles(uploadResults.FirstOrDefault());
        }

        private async Task UpdateChildCycles(UploadResult uploadResult)
        {
            try
            {
                // The query combines the NotDeleted and Deleted flags, so cycles in either state
                // that still carry OldId are re-pointed.
                var groupCycles = await Ioc.Resolve<IDatabaseService>()
                        .GetManyAsync<Cycle>(CriteriaBuilder.New()
                            .Add(nameof(Cycle.GroupId), uploadResult.OldId), 
                            DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                
                foreach (var cycle in groupCycles)
                {
                    cycle.GroupId = uploadResult.NewId;
                    // Each cycle is saved as soon as its GroupId changes, one save call per cycle.
                    await Ioc.Resolve<IDatabaseService>().SaveAsync(cycle);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown; a partial move can leave some cycles still
                // under OldId.
                Ioc.Resolve<ILoggingService>().Error(e);
                throw;
            }
        }
    }
}
