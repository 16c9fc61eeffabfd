/*
 * Declares the newer upload service. UploadAllAsync and GetSyncQueueAsync return SyncRecordInfo
 * lists, PostAsync sends one typed payload to an endpoint, and SynchronizeAsync runs a whole
 * ISyncContainer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;
using RENNOTIA.Mobile.HttpLib;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public interface IUploadService
    {
        Task<List<SyncRecordInfo>> UploadAllAsync();
        /// <summary>
        /// TResultDto must be a class with a parameterless constructor that implements both
        /// IDtoBase and ISyncingDto, so the response can be created and read through those
        /// interfaces.
        /// </summary>
        Task<ServerResponse<TResultDto>> PostAsync<TUploadDto, TResultDto>(string uploadApiEndPoint, TUploadDto payload) where TResultDto : class, IDtoBase, ISyncingDto, new();
        Task<List<SyncRecordInfo>> SynchronizeAsync<TUploadDto, TResultDto>(ISyncContainer<TUploadDto, TResultDto> syncContainer) where TResultDto : class, IDtoBase, ISyncingDto, new();
        Task<List<SyncRecordInfo>> GetSyncQueueAsync();
    }
}
