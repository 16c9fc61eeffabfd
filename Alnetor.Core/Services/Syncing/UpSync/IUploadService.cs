/*
 * Declares the older upload service, marked obsolete in favour of the newer one. It uploads all
 * records or one provider's batch, raises UploadCompleted, and exposes the upload queue.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.InversionOfControl;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Syncing.UpSync
{
    [Obsolete("use new IUploadService")]
    internal interface IUploadService
    {
        event EventHandler<UploadCompletedEventArgs> UploadCompleted;
        Task<List<SyncRecordInfo>> UploadAllAsync();
        /// <summary>
        /// The pair joins one provider to the records it should upload. TResponse must be an
        /// ISyncingDto class with a parameterless constructor.
        /// </summary>
        Task<List<SyncRecordInfo>> UploadAsync<TResponse>(KeyValuePair<IUpSyncProvider, List<SyncRecordInfo>> uploaderInfo) where TResponse : class, ISyncingDto, new();
        IIocWrapper Resolver { get; set; }
        Task<List<SyncRecordInfo>> GetUploadQueueAsync();
    }
}
