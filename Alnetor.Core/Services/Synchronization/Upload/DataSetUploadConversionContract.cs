/*
 * Builds the upload payload for a Cycle and, once the server answers, writes the ids it assigned
 * back onto the local cycle, its first data set and its sdf fields. Each entry in the response's
 * UploadResults carries an entity type, an old id and a new id. Only "cycle", "group-data" and
 * "sdf" are acted on. PreUpdateValidations walks the same entries and reports the first problem as
 * a PostSyncUpdateResult code, while PostSyncUpdate applies them and throws on any mismatch.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Extensions;
using Alnetor.Core.Map;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public class DataSetUploadConversionContract : IUploadConversionContract<CycleUploadDto, SyncingDto>
    {
        public CycleUploadDto ConvertToPayload(SyncRecordInfo syncRecordInfo)
        {
            if (syncRecordInfo == null)
                throw new InvalidOperationException(
                    $"Parameter {nameof(syncRecordInfo)} cannot be null");

            // A SyncRecordInfo with no record yields a null payload rather than an error, but a
            // record of another type throws.
            if (syncRecordInfo.Record == null)
                return null;

            var record = syncRecordInfo.Record as Cycle;

            if (record == null)
                throw new InvalidOperationException(
                    $"'{nameof(syncRecordInfo.Record)} as {nameof(Cycle)}' resulted in null, are you passing a {nameof(Cycle)} records");

            return Converter.ConvertWithUtc<Cycle, CycleUploadDto>(record);
        }

        public async Task PostSyncUpdate(SyncingDto response, IDbModelsBase record)
        {
            var results = response?.UploadResults;
            if (results == null)
                throw new InvalidOperationException("No upload results when updating cycle, cannot continue");

            var cycle = record as Cycle;
            if (cycle == null)
                throw new InvalidOperationException(
                    "This instance is designed for updating Cycle, no cycle passed or cast failed");

            // Entries are applied in order and nothing is rolled back, so a mismatch in a later
            // entry throws after earlier ids have already been replaced.
            foreach (var item in results)
                if (item.EntityType == "cycle")
                {
                    // The old id must equal the id the cycle holds now, so a response meant for
                    // another cycle is rejected instead of overwriting this one.
                    if (record.IdOnServer != item.OldId)
                        throw new InvalidOperationException(
                            "Received information for different cycle, cannot update local Ids from server.");
                    record.IdOnServer = item.NewId;
                }
                else if (item.EntityType == "group-data")
                {
                    var data = cycle.GetFirstDataSet();
                    if (data == null)
                        throw new InvalidOperationException(
                            "Received 'group-data', but record does not contain a record");

                    if (data.IdOnServer != item.OldId)
                        throw new InvalidOperationException(
                            "Received information for different Group Data, cannot update local Ids from server.");

                    data.IdOnServer = item.NewId;
                    // PreUpdateValidations requires every field of this data set to still carry
                    // OldId as its GroupDataId, and both ids are handed on here after the data set
                    // has taken the new one.
                    data.UpdateDfWithNewGroupDataId(item.OldId, item.NewId);
                }
                else if (item.EntityType == "sdf")
                {
                    var df = cycle.FindSdfById(item.OldId);
                    if (df == null)
                        throw new InvalidOperationException(
                            "Received 'sdf', but record does not contain a valid sdf record");

                    df.GroupDataDataFieldId = item.NewId;
                }
        }

        public PostSyncUpdateResult PreUpdateValidations(SyncingDto response, IDbModelsBase record)
        {
            // Checks run in a fixed order: the local record, then its type, then the response,
            // then each result entry. The first failure decides the code returned.
            if (record == null)
                return PostSyncUpdateResult.LocalRecordNull;

            var localRecord = record as Cycle;
            if (localRecord == null)
                return PostSyncUpdateResult.WrongEntity;

            if (response == null)
                return PostSyncUpdateResult.ServerRecordNull;

            // An empty list is reported the same way as a missing one, since no entry could then
            // be matched against the record.
            if (response.UploadResults == null || response.UploadResults.Count == 0)
                return PostSyncUpdateResult.UploadResultNull;

            foreach (var item in response.UploadResults)
                if (item.EntityType == "cycle")
                {
                    if (record.IdOnServer != item.OldId)
                        return PostSyncUpdateResult.RecordsMisMatch;

                    record.IdOnServer = item.NewId;
                }
                else if (item.EntityType == "group-data")
                {
                    var data = localRecord.GetFirstDataSet();
                    // Here a group-data entry for a cycle with no data set gives ServerRecordNull,
                    // while PostSyncUpdate throws for the same case.
                    if (data == null)
                        return PostSyncUpdateResult.ServerRecordNull;

                    if (data.IdOnServer != item.OldId)
                        return PostSyncUpdateResult.RecordsMisMatch;

                    // A null sdf, ndf or udf collection is skipped rather than treated as a
                    // mismatch.
                    if (data.SdfData != null)
                        foreach (var sdf in data.SdfData)
                            if (sdf.GroupDataId != item.OldId)
                                return PostSyncUpdateResult.RecordsMisMatch;

                    if (data.NdfData != null)
                        foreach (var ndf in data.NdfData)
                            if (ndf.GroupDataId != item.OldId)
                                return PostSyncUpdateResult.RecordsMisMatch;

                    if (data.UdfData != null)
                        foreach (var sdf in data.UdfData)
                            if (sdf.GroupDataId != item.OldId)
                                return PostSyncUpdateResult.RecordsMisMatch;
                }
                else if (item.EntityType == "sdf")
                {
                    var df = localRecord.FindSdfById(item.OldId);
                    if (df == null)
                        return PostSyncUpdateResult.RecordsMisMatch;

                    df.GroupDataDataFieldId = item.NewId;
                }

            // Ok is also returned when every entry has a type other than the three handled,
            // because such entries are never inspected.
            return PostSyncUpdateResult.Ok;
        }
    }
}
