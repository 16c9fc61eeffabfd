/*
 * Uploads locally unsynced records to a server in two passes, groups and then data sets, and
 * gathers the records that ended in error or carry failure messages. Each pass uses a container
 * holding an endpoint, a conversion contract that builds the payload, and a data handler that
 * lists unsynced records and saves results. SynchronizeAsync posts records one by one and passes
 * each response to a resolved sync record updater. On success it runs the contract's post-sync
 * step and then saves. GetSyncQueueAsync only reads the pending lists of both handlers and uploads
 * nothing.
 */
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.DataTransferObjects.Onboarding.Syncing;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Syncing.UpSync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Alnetor.Core.Services.Synchronization.Upload
{

    public class UploadService : IUploadService
    {

        /// <summary>
        /// The default pairs the group endpoint with group-specific contract and handler; because
        /// the property is settable, the whole container can be replaced.
        /// </summary>
        public ISyncContainer<GroupsUploadDto, GroupUploadResult> GroupSyncContainer { get; set; }
                = new UploadContainer<GroupsUploadDto, GroupUploadResult>
                {
                    UploadApiEndpoint = "LegacyGroups/SaveGroup/v2",
                    UploadConversionContract = new GroupsUploadConversionContract(),
                    UploadDataHandler = new GroupsUploadDataHandler()
                };

        public ISyncContainer<CycleUploadDto, SyncingDto> DataSetSyncContainer { get; set; }
                = new UploadContainer<CycleUploadDto, SyncingDto>
                {
                    UploadApiEndpoint = "LegacyDataSet/SaveDataSet/v2",
                    UploadConversionContract = new DataSetUploadConversionContract(),
                    UploadDataHandler = new DataSetUploadDataHandler()
                };

        public void UpdateErrorList(List<SyncRecordInfo> errors, List<SyncRecordInfo> uploadResults)
        {
            // Only records that are errors or have failure messages are copied; a null or empty
            // result list leaves errors untouched, but errors itself must not be null.
            var downloadErrors = GetErrorAndWarnings(uploadResults);
            if (downloadErrors?.Count > 0)
            {
                errors.AddRange(downloadErrors);
            }
        }

        public async Task<List<SyncRecordInfo>> UploadAllAsync()
        {
            var errors = new List<SyncRecordInfo>();
            // Groups are fully synced before any data set is posted, since each pass is awaited in
            // turn.
            var groupsUploadErrors = await SynchronizeAsync(GroupSyncContainer);
            UpdateErrorList(errors, groupsUploadErrors);
            var dataSetUploadErrors = await SynchronizeAsync(DataSetSyncContainer);
            UpdateErrorList(errors, dataSetUploadErrors);
            // An empty error list becomes null, so callers must read null as "no problems".
            return errors?.Count == 0 ? null : errors;
        }

        public List<SyncRecordInfo> GetErrorAndWarnings(List<SyncRecordInfo> records)
        {
            // A record with result Error or at least one failure message qualifies, so otherwise
            // successful records with warnings are included; null input yields null.
            return records?.Where(a => a.UploadResult == UpsyncResult.Error || a.FailureMessages?.Count > 0)
                .ToList();
        }

        public async Task<ServerResponse<TResultDto>> PostAsync<TUploadDto, TResultDto>(string uploadApiEndPoint, TUploadDto payload) where TResultDto : class, IDtoBase, ISyncingDto, new()
        {
            var ioc = Ioc.Resolve<IApiService>();
            var response = await ioc.CallAsync<TResultDto>(new HttpCallArgsBuilder(uploadApiEndPoint, HttpCallType.Post)
                            .SetPayload(payload));
            return response;
        }

        public async Task<List<SyncRecordInfo>> SynchronizeAsync<TUploadDto, TResultDto>(ISyncContainer<TUploadDto, TResultDto> syncContainer) where TResultDto : class, IDtoBase, ISyncingDto, new()
        {
            var unsynced = await syncContainer.UploadDataHandler.GetUnsyncedAsync();
            if (unsynced == null)
            {
                // Null from the handler means nothing to upload, and UpdateErrorList then adds
                // nothing.
                return null;
            }
            // One record's failure does not stop the loop; the next record is still posted.
            foreach (var item in unsynced)
            {
                var payload = syncContainer.UploadConversionContract.ConvertToPayload(item);

                //HTTP Calls
                var response = await PostAsync<TUploadDto, TResultDto>(syncContainer.UploadApiEndpoint, payload);

                //Deserialization
                var serviceResponse = response.GetObject(Ioc.Resolve<IJsonConverter>());

                // Updation of SyncRecord Service based on Result of Post operation
                var syncResult = Ioc.Resolve<ISyncRecordUpdater>()
                    .UpdateSyncRecord(item, serviceResponse, response?.RequestException);
                // Any outcome other than Success skips both the post-sync step and the save,
                // though the record still comes back in the returned list.
                if (syncResult == UpsyncResult.Success)
                {
                    //Post Upload Operations Eg: Mapping
                    await syncContainer.UploadConversionContract.PostSyncUpdate(serviceResponse, item.Record);

                    // The post-sync step runs before the save and is awaited first.
                    await syncContainer.UploadDataHandler.SaveAsync(item, serviceResponse.UploadResults);
                }
            }
            // Every processed record is returned, not only failures; callers filter through
            // GetErrorAndWarnings.
            return unsynced;
        }

        public async Task<List<SyncRecordInfo>> GetSyncQueueAsync()
        {
            // Despite its name, this list collects every pending record, groups first, and is
            // empty rather than null when nothing is queued.
            var errors = new List<SyncRecordInfo>();
            var groupsQueue = await GroupSyncContainer.UploadDataHandler.GetUnsyncedAsync();
            if (groupsQueue != null && groupsQueue.Count > 0)
            {
                errors.AddRange(groupsQueue);
            }
            var dataSetsQueue = await DataSetSyncContainer.UploadDataHandler.GetUnsyncedAsync();
            if (dataSetsQueue != null && dataSetsQueue.Count > 0)
            {
                errors.AddRange(dataSetsQueue);
            }
            return errors;
        }
    }
}
