/*
 * Declares what a download-sync source supplies: an endpoint, a record offset and row count, the
 * DTO and model types, and hooks to test success, save the download, list the received ids and
 * commit each model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.Services.Syncing.DownSync
{
    public interface IDownSyncProvider
    {
        string DownloadApiEndPoint { get; }

        bool DownloadSucceeded(IDtoBase downloadResult);

        int DownloadRecordsOffSet { get; }

        int DownloadRowsCount { get; }

        Type DtoType { get; }

        bool SavesSelf { get; }

        Task SaveDownloadedAsync(IDtoBase downloadResult);

        List<int> GetReceivedIds(IDtoBase downloadResult);

        Type ModelType { get; }

        /// <summary>
        /// Settable list of models, exposed as IDbModelsBase.
        /// </summary>
        List<IDbModelsBase> newVersions { get; set; }

        /// <summary>
        /// These hooks take the DTO as a plain object and are named to run before and after saving.
        /// </summary>
        void PreSaveCallback(object dto);
        void PostSaveCallback(object dto);
        Task CommitDownLoadRecord(IDbModelsBase model);
    }
}
