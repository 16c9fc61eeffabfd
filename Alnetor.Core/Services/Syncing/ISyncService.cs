/*
 * Declares the combined sync service. It downloads by entity type, through an IDownSyncProvider
 * with listeners, or all at once, and it uploads everything and exposes the upload queue. An event
 * is raised when either bulk run completes. RegisterListener and UnRegisterListener return an
 * ISyncService, so calls can be chained.
 */
using Alnetor.Core.Database;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Services.Syncing.UpSync;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Syncing
{
    internal interface ISyncService
    {
        #region DownSync

        event EventHandler DownloadAllAsyncCompleted;
        void DetachDownloadCompletedEventListeners();
        /// <summary>
        /// TDtoType must be an IDtoBase class and TModel a DbModelsBase subclass, and both need a
        /// parameterless constructor.
        /// </summary>
        Task DownloadByEntityAsync<TDtoType, TModel>() where TDtoType : class, IDtoBase, new() where TModel : DbModelsBase, new();
        bool RecordIsSynced(IDbModelsBase record);
        Task DownloadAsync<TDto, TModel>(IDownSyncProvider downSyncProvider, List<ISyncStateListener> syncStateListeners)
            where TDto : class, IDtoBase, new()
            where TModel : DbModelsBase, new();
        Task DownloadAllAsync();

        #endregion

        #region UpSync

        event EventHandler<UploadCompletedEventArgs> UploadAllAsyncCompleted;
        /// <summary>
        /// Marked obsolete, so any use of it raises a warning. The message directs callers to loop
        /// over the providers instead.
        /// </summary>
        [Obsolete("Loop through the providers and grab the payload in UploadAsync")]
        Task UploadAllAsync();

        #endregion

        ISyncService RegisterListener(ISyncStateListener listener);
        ISyncService UnRegisterListener(ISyncStateListener listener);
        Task<List<SyncRecordInfo>> GetUploadQueueAsync(bool clearCache);
        /// <summary>
        /// Takes any object with a sync id. unRecursableTypes and runOnceTransactionAction are
        /// optional and default to null.
        /// </summary>
        Task<List<IDbModelsBase>> SaveToDatabase(object obj, Guid syncId, Type[] unRecursableTypes = null, Action runOnceTransactionAction = null);
        IIocWrapper Resolver { get; set; }
    }
}
