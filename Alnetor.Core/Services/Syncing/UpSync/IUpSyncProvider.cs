/*
 * Declares an upload-sync source. It lists unsynced records, builds a payload per record, uploads
 * a provider-and-records pair through CallUploadAsync, and offers hooks that take the typed
 * response to update child ids and run post-sync tasks.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Syncing.UpSync
{
    public interface IUpSyncProvider
    {
        Task<object> GetPayloadAsync(SyncRecordInfo syncRecord);

        /// <summary>
        /// Returns void, so callers cannot await its completion.
        /// </summary>
        void PostSyncTasksAsync<TResponse>(SyncRecordInfo syncRecord, TResponse response);

        Task UpdateChildIds<TResponse>(TResponse response, SyncRecordInfo syncRecord);

        Task<List<SyncRecordInfo>> GetUnsyncedAsync();

        string UploadApiEndpoint { get; }

        Task<List<SyncRecordInfo>> CallUploadAsync(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo);

        Task SaveAsync(SyncRecordInfo syncRecordInfo);
    }
}
