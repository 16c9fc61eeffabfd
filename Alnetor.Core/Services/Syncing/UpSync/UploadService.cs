/*
 * Collects unsynced records from a fixed list of up-sync providers and uploads them one record at
 * a time through the API service. GetUploadInformation builds and caches a map from each provider
 * to its records, and both public entry points clear that cache first, so every call queries the
 * providers again. UploadAllAsync hands each provider its own entry via CallUploadAsync, gathers
 * what comes back and raises UploadCompleted. UploadAsync is the per-provider loop: it posts each
 * payload, marks the record as synced or failed for the UI and, on success, runs the provider's
 * follow-up steps. Exceptions are logged and reported to the caller as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Syncing.UpSync.SyncServices;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;

namespace Alnetor.Core.Services.Syncing.UpSync
{
    interface IUploadService
    {
        event EventHandler<UploadCompletedEventArgs> UploadCompleted;
        Task<List<SyncRecordInfo>> GetUploadQueueAsync();
        Task<List<SyncRecordInfo>> UploadAllAsync();
        Task<List<SyncRecordInfo>> UploadAsync<TResponse>(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo)
            where TResponse : class, ISyncingDto, new();
    }

    class UploadService : ServicesBase, IUploadService
    {
        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        /// <summary>
        /// Dropping the cache forces the next GetUploadInformation call to ask the providers again.
        /// </summary>
        void InitializeUpload()
        {
            _uploadInformation = null;
        }

        /// <summary>
        /// Null means not yet built for the current call.
        /// </summary>
        Dictionary<IUpSyncProvider, List<SyncRecordInfo>> _uploadInformation;

        async Task<Dictionary<IUpSyncProvider, List<SyncRecordInfo>>> GetUploadInformation()
        {
            if (_uploadInformation != null)
            {
                return _uploadInformation;
            }

            // Providers are queried in this list order, one after another.
            List<IUpSyncProvider> upRecordProviderList = new List<IUpSyncProvider>
            {
                new GroupUpSyncService(),
                new DatasetsUpSyncService()
            };

            _uploadInformation = new Dictionary<IUpSyncProvider, List<SyncRecordInfo>>();
            foreach (IUpSyncProvider upSyncProvider in upRecordProviderList)
            {
                // Each provider's unsynced records are awaited before the next provider is asked.
                _uploadInformation.Add(upSyncProvider, await upSyncProvider.GetUnsyncedAsync());
            }

            return _uploadInformation;
        }

        public async Task<List<SyncRecordInfo>> GetUploadQueueAsync()
        {
            InitializeUpload();

            List<SyncRecordInfo> syncRecordInfoList = new List<SyncRecordInfo>();
            Dictionary<IUpSyncProvider, List<SyncRecordInfo>> uploadInformation = await GetUploadInformation();
            foreach (KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> keyValuePair in uploadInformation)
            {
                // Flattens all providers' records into one list without uploading anything.
                syncRecordInfoList.AddRange(keyValuePair.Value);
            }
            return syncRecordInfoList;
        }

        public async Task<List<SyncRecordInfo>> UploadAllAsync()
        {
            InitializeUpload();

            List<SyncRecordInfo> syncRecordInfoList = new List<SyncRecordInfo>();

            try
            {
                Dictionary<IUpSyncProvider, List<SyncRecordInfo>> uploadInformation = await GetUploadInformation();
                foreach (KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> keyValuePair in uploadInformation)
                {
                    // Each provider receives only its own pair. Null or empty results are skipped,
                    // so the combined list holds only returned records.
                    List<SyncRecordInfo> syncRecordInfos = await keyValuePair.Key.CallUploadAsync(keyValuePair);
                    if (syncRecordInfos != null && syncRecordInfos.Count > 0)
                    {
                        syncRecordInfoList.AddRange(syncRecordInfos);
                    }
                }
                // Raised only when every provider finished without an exception.
                UploadCompleted?.Invoke(this, new UploadCompletedEventArgs(syncRecordInfoList));

                return syncRecordInfoList;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            // Reached only after an exception, so callers get null and no UploadCompleted event.
            return null;
        }

        /// <summary>
        /// A response fails when Result lies outside the span from the minimum to the maximum of
        /// SuccessStatusRange, or when an exception is present. If that range held 200 to 299, a
        /// Result of 404 would be an error. The error message is taken from the response message
        /// first, then the exception message, then a generic resource text.
        /// </summary>
        private UpsyncResult UpdateSyncRecordForUi(SyncRecordInfo syncRecordInfo, ISyncingDto responseObj, Exception exception)
        {
            if (responseObj.Result > ApiService.SuccessStatusRange.Max()
                || responseObj.Result < ApiService.SuccessStatusRange.Min()
                || exception != null)
            {
                string errorMessage = !string.IsNullOrEmpty(responseObj.Message) ? responseObj.Message : "";
                if (string.IsNullOrEmpty(errorMessage) && exception != null)
                {
                    errorMessage = exception.Message;
                }
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = AppResources.HttpErrorUnknownSyncText;
                }
                syncRecordInfo.AddDisplayInfo(AppResources.SyncInfoError, errorMessage);

                // Moves the record into the failed group and marks it as not synced.
                syncRecordInfo.ActiveGroupingText = syncRecordInfo.StatusGroupingTexts.FailedSyncGroupingText; 
                syncRecordInfo.AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced);
                return UpsyncResult.Error;
            }

            syncRecordInfo.ActiveGroupingText = syncRecordInfo.StatusGroupingTexts.SuccessfullySyncedGroupingText;
            syncRecordInfo.AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncStatusCompleted);
            return UpsyncResult.Success;
        }

        /// <summary>
        /// Records are processed in order, and a failed response only marks that record before the
        /// loop continues. An exception stops the remaining records and returns null, while records
        /// saved before it stay saved.
        /// </summary>
        public async Task<List<SyncRecordInfo>> UploadAsync<TResponse>(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo)
            where TResponse : class, ISyncingDto, new()
        {
            try
            {
                IUpSyncProvider upSyncProvider = uploaderInfo.Key;
                List<SyncRecordInfo> syncRecordInfoList = uploaderInfo.Value;
                foreach (SyncRecordInfo syncRecordInfo in syncRecordInfoList)
                {
                    object payload = await upSyncProvider.GetPayloadAsync(syncRecordInfo);

                    // Each record is posted separately to the provider's endpoint, with the
                    // payload the provider built for it.
                    var result = await Resolver.Resolve<IApiService>().CallAsync<TResponse>(new HttpCallArgsBuilder(upSyncProvider.UploadApiEndpoint, HttpCallType.Post).SetPayload(payload));
                    var responseObj = result.GetObject(Resolver.Resolve<IJsonConverter>());

                    var uploadResult = UpdateSyncRecordForUi(syncRecordInfo, responseObj, result?.RequestException);
                    // Follow-up steps run only for successful uploads. UpdateChildIds runs before
                    // SaveAsync, so its changes to the record are in place when it is saved.
                    if (uploadResult == UpsyncResult.Success)
                    {
                        upSyncProvider.PostSyncTasksAsync(syncRecordInfo, responseObj);
                        await upSyncProvider.UpdateChildIds(responseObj, syncRecordInfo);
                        await upSyncProvider.SaveAsync(syncRecordInfo);
                    }
                }
                // The same list passed in is returned, with its entries updated in place.
                return uploaderInfo.Value;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }

    /// <summary>
    /// Carries the combined list of records that UploadAllAsync gathered from all providers.
    /// </summary>
    class UploadCompletedEventArgs : EventArgs
    {
        public UploadCompletedEventArgs(List<SyncRecordInfo> uploadResults)
        {
            UploadResults = uploadResults;
        }

        public List<SyncRecordInfo> UploadResults { get; set; }
    }
}
