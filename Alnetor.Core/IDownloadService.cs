/*
 * Declares the download side of syncing. It has a generic per-entity download, a download through
 * an IDownSyncProvider with sync state listeners, and a full download that raises
 * DownloadAllAsyncCompleted. It also has a lookup from a server record to a local record, and a
 * method that returns records for an object.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Database;
using RENNOTIA.Mobile.DatabaseLib;
using System.Threading.Tasks;
using Alnetor.Core.Constants;
using Alnetor.Core.Services.Syncing.DownSync;

namespace Alnetor.Core
{
    internal interface IDownloadService
    {
        /// <summary>
        /// Fired when the complete sync event is concluded.
        /// </summary>
        event EventHandler DownloadAllAsyncCompleted;
        /// <summary>
        /// TDtoType must be a class that implements IDtoBase and has a parameterless constructor.
        /// TModel must be a DbModelsBase with a parameterless constructor.
        /// </summary>
        Task DownloadByEntityAsync<TDtoType,TModel>() where TDtoType : class, DataTransferObjects.Onboarding.IDtoBase, new() where TModel : DbModelsBase, new();

        Task DownloadAsync<TDto, TModel>(IDownSyncProvider downSyncProvider, List<Services.Syncing.ISyncStateListener> syncStateListeners) where TDto : class, IDtoBase, new() where TModel : DbModelsBase, new();

        Task DownloadAllAsync();
        IDbModelsBase getLocalRecordByServerId(IDbModelsBase serverRecord);
        Task<List<IDbModelsBase>> GetDbModelsBaseList(object obj, Type[] unRecursableTypes = null, Action runOnceTransactionAction = null);
    }
}
