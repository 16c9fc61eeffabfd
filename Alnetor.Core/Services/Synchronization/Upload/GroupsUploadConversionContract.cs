/*
 * Turns a local savings group into an upload payload and, once the server answers, writes the
 * server's results back onto that group. ConvertToPayload builds the request body. PostSyncUpdate
 * runs PreUpdateValidations first and copies the new server id and group number only when every
 * check passes, so an unexpected response leaves the local record untouched.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Onboarding.Syncing;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Extensions;
using IDbModels = Alnetor.Core.Database.IDbModelsBase;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public class GroupsUploadConversionContract :
     IUploadConversionContract<GroupsUploadDto, GroupUploadResult>
    {
        public GroupsUploadDto ConvertToPayload(Services.Syncing.UpSync.SyncRecordInfo syncRecordInfo)
        {
            // A record that is not a SavingsGroup yields null rather than a payload.
            var group = syncRecordInfo.Record as SavingsGroup;
            if (group is null) return null;

            var dto = new GroupsUploadDto
            {
                SystemStatus = group.SystemStatus,
                Id = group.IdOnServer,
                GroupName = group.GroupName,
                GroupNo = group.GroupNo,
                GroupFormedById = group.GroupFormedById != 0 ? group.GroupFormedById : (int?)null,
                TrainerType = group.TrainerType,
                DateFirstTrained = group.DateFirstTrained.ToApiUniversalFormat(),
                GroupFormedBy = group.GroupFormedBy,
                HasMemberLevel = group.HasMemberLevel,
                LastMasterRevisionUtcDatetime = group.ServerTimeStamp.ToApiUniversalFormat(),
                Latitude = group.Latitude ?? 0,
                Longitude = group.Longitude ?? 0,
                Members = group.Members,
                MembersAtFormation = group.MembersAtFormation,
                ProjectId = group.ProjectId,
                IsDeleted = group.IsDeleted
            };

            return dto;
        }

        public async Task PostSyncUpdate(GroupUploadResult response, IDbModels record)
        {
            if (PreUpdateValidations(response, record) is PostSyncUpdateResult.Ok)
            {
                // Only the first upload result is used. Validation has already confirmed that the
                // list is non-empty and that its first entry matches this record.
                var uploadResult = response.UploadResults[0];
                if (record is SavingsGroup localRecord)
                {
                    localRecord.IdOnServer = uploadResult.NewId;
                    // Parse cannot throw here because validation required GroupNo to be an integer
                    // of at least 1.
                    localRecord.GroupNo = int.Parse(response.GroupNo);
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure is returned, so a response with
        /// both a mismatched id and an empty group number reports RecordsMisMatch. The method is
        /// virtual so a subclass can replace the checks.
        /// </summary>
        public virtual PostSyncUpdateResult PreUpdateValidations(GroupUploadResult uploadResult, IDbModels record)
        {
            var localRecord = record as SavingsGroup;

            if (localRecord is null)
                return PostSyncUpdateResult.LocalRecordNull;

            var serverRecord = uploadResult;

            if (serverRecord is null)
                return PostSyncUpdateResult.ServerRecordNull;

            if (serverRecord.UploadResults is null || serverRecord.UploadResults.Count == 0)
                return PostSyncUpdateResult.UploadResultNull;

            var uploadResult0 = serverRecord.UploadResults[0];

            if (uploadResult0 is null)
                return PostSyncUpdateResult.UploadResultNull;

            // A different OldId means the response belongs to another record than the one being
            // updated.
            if (uploadResult0.OldId != localRecord.IdOnServer)
                return PostSyncUpdateResult.RecordsMisMatch;

            if (String.IsNullOrEmpty(serverRecord.GroupNo))
                return PostSyncUpdateResult.ServerResponseIncorrect;

            if (!int.TryParse(serverRecord.GroupNo, out var groupNo))
                return PostSyncUpdateResult.ServerResponseIncorrect;

            // A value that parses, such as "0" or "-3", is still rejected; only 1 and above is
            // accepted.
            if (groupNo < 1)
                return PostSyncUpdateResult.ServerResponseIncorrect;

            // The entity type comparison ignores case under the current culture, so "Group"
            // passes.
            if (!uploadResult0.EntityType.Equals("group", StringComparison.CurrentCultureIgnoreCase))
                return PostSyncUpdateResult.WrongEntity;

            return PostSyncUpdateResult.Ok;

        }
    }
}
