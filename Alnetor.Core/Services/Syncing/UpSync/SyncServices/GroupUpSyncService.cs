/*
 * Uploads locally changed savings groups and applies the server's reply to the local records.
 * GetUnsyncedAsync wraps each unsynced, non-deleted group in a SyncRecordInfo with display rows
 * and grouping headings, and CallUploadAsync hands these to the resolved IUploadService.
 * GetPayloadAsync maps a group onto the upload DTO. From a GroupUploadResult, PostSyncTasksAsync
 * writes the server id and group number onto the record, and UpdateChildIds repoints the group's
 * cycles from the old id to the new one. SaveAsync persists the group through
 * ISavingsGroupService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.HttpLib.Enums;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Onboarding.Syncing;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Extensions;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.Syncing.UpSync.SyncServices
{
    internal class GroupUpSyncService : ServicesBase, IUpSyncProvider
    {
        public async Task<object> GetPayloadAsync(SyncRecordInfo syncRecord)
        {
            // A record that is not a SavingsGroup yields a null payload rather than an exception.
            if (!(syncRecord.Record is SavingsGroup group)) return null;

            // Both dates go through ToApiUniversalFormat, ServerTimeStamp is sent as the last
            // master revision time, and missing coordinates are sent as 0.
            var payload = new GroupsUploadDto
            {
                SystemStatus = group.SystemStatus,
                Id = group.IdOnServer,

                ProjectId = group.ProjectId,
                IsDeleted = group.IsDeleted,
                GroupName = group.GroupName,
                GroupNo = group.GroupNo,

                GroupFormedById = group.GroupFormedById,
                TrainerType = group.TrainerType,
                DateFirstTrained = group.DateFirstTrained.ToApiUniversalFormat(),

                GroupFormedBy = group.GroupFormedBy,
                HasMemberLevel = group.HasMemberLevel,
                LastMasterRevisionUtcDatetime = group.ServerTimeStamp.ToApiUniversalFormat(),

                Latitude = group.Latitude ?? 0,
                Longitude = group.Longitude ?? 0,

                Members = group.Members,
                MembersAtFormation = group.MembersAtFormation
            };
            return payload;

        }

        public void PostSyncTasksAsync<TResponse>(SyncRecordInfo syncRecord, TResponse response)
        {
            // A response of any other type leaves the record untouched, including its grouping
            // heading.
            if (!(response is GroupUploadResult groupResult)) return;
            // Only the first upload result is applied to this record's id, while the group number
            // comes from the response as a whole.
            UpdateId(syncRecord, groupResult.UploadResults[0]);
            UpdateGroupNumber(syncRecord, groupResult);

            // Moves the record under the successfully synced heading and adds a completed status
            // row.
            syncRecord.ActiveGroupingText = syncRecord.StatusGroupingTexts.SuccessfullySyncedGroupingText;
            syncRecord.AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncStatusCompleted);
        }

        /// <summary>
        /// int.Parse throws FormatException when the server's GroupNo is not an integer string, and
        /// the display row keeps the server's text as sent.
        /// </summary>
        private void UpdateGroupNumber(SyncRecordInfo syncRecord, GroupUploadResult groupUploadResult)
        {
            ((SavingsGroup)syncRecord.Record).GroupNo = int.Parse(groupUploadResult.GroupNo);
            syncRecord.AddDisplayInfo(AppResources.SyncInfoGroupNumber, groupUploadResult.GroupNo);
        }
        /// <summary>
        /// Only a changed id is written: OldId 5 and NewId 5 leave IdOnServer as it was, while
        /// OldId 0 and NewId 120 set it to 120.
        /// </summary>
        private void UpdateId(SyncRecordInfo syncRecord, UploadResult uploadResult)
        {
            if (uploadResult.NewId == uploadResult.OldId)
                return;
            ((SavingsGroup)syncRecord.Record).IdOnServer = uploadResult.NewId;
        }

        /// <summary>
        /// Every cycle whose GroupId equals oldId is rewritten and saved. A failing query or save
        /// is logged and not rethrown, and cycles after the failing one keep the old id.
        /// </summary>
        private async Task UpdateCycleIdsAsync(int oldId, int newId)
        {
            try
            {
                var criteria = CriteriaBuilder.New()
                     .Add(nameof(Cycle.GroupId), oldId);
                var cycles = await DatabaseService.GetManyAsync<Cycle>(criteria, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                foreach (var cycle in cycles)
                {
                    cycle.GroupId = newId;
                    await DatabaseService.SaveAsync(cycle);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }


        public async Task<List<SyncRecordInfo>> GetUnsyncedAsync()
        {
            // Only groups that are both not deleted and unsynced are fetched.
            var localGroups = await DatabaseService.GetManyAsync<SavingsGroup>(CriteriaBuilder.New(), DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Unsynced);
            // A null query result gives null, and no matching groups give an empty list.
            if (localGroups == null)
                return null;

            var syncRecords = new List<SyncRecordInfo>();
            foreach (var localGroup in localGroups)
            {

                // Each record carries the three grouping headings and starts with name, number and
                // not-synced status rows. A null group name is shown as an empty string.
                syncRecords.Add(new SyncRecordInfo(localGroup, null, new SyncRecordInfo.SyncStatusGroupingTexts
                                    {
                                        UnSyncedGroupingText = AppResources.SyncGroupsReadyForUploadTitle,
                                        FailedSyncGroupingText = AppResources.SyncGroupsFailedTitle,
                                        SuccessfullySyncedGroupingText = AppResources.SyncGroupsCompletedTitle
                                    })
                                   .AddDisplayInfo(AppResources.GroupName, localGroup.GroupName ?? "")
                                   .AddDisplayInfo(AppResources.SyncInfoGroupNumber, localGroup.GroupNo)
                                   .AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced));

                // Starts the record under the ready-for-upload heading until PostSyncTasksAsync
                // moves it.
                syncRecords[syncRecords.Count-1].ActiveGroupingText = syncRecords[syncRecords.Count-1].StatusGroupingTexts.UnSyncedGroupingText;

            }

            return syncRecords;
        }


        public string UploadApiEndpoint => "LegacyGroups/SaveGroup/v2";

        public async Task<List<SyncRecordInfo>> CallUploadAsync(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo)
        {
            try
            {
                // The pair is built from this provider and a fresh GetUnsyncedAsync result, not
                // from the list passed in.
                var pairs = new KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>>(this, await GetUnsyncedAsync());
                return await Resolver.Resolve<IUploadService>().UploadAsync<GroupUploadResult>(pairs);
            }
            catch (Exception exception)
            {
                // Any failure is logged and ends in a null result.
                Logger.Error(exception);
            }
            return null;
        }


        public async Task SaveAsync(SyncRecordInfo syncRecordInfo)
        {
            // The as cast gives null when the record is not a SavingsGroup.
            var dbGroup = syncRecordInfo.Record as SavingsGroup;
            await Resolver.Resolve<ISavingsGroupService>().PersistAsync(dbGroup);
        }



        public async Task UpdateChildIds<TResponse>(TResponse response, SyncRecordInfo syncRecord)
        {
            if (!(response is GroupUploadResult groupResult)) return;
            // Each result moves that group's cycles: OldId 7 with NewId 42 sets the GroupId of
            // cycles from 7 to 42.
            foreach (var uploadResult in groupResult.UploadResults)
            {
                await UpdateCycleIdsAsync(uploadResult.OldId, uploadResult.NewId);
            }
        }
    }
}
