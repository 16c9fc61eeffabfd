/*
 * Declares the data side of uploading. It fetches the SyncRecordInfo entries awaiting upload and
 * saves one record together with the list of UploadResult values returned for it.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public interface IUploadDataHandler
    {
        Task<List<SyncRecordInfo>> GetUnsyncedAsync();
        Task SaveAsync(SyncRecordInfo syncRecordInfo, List<UploadResult> uploadResults);
    }
}
