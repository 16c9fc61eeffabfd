/*
 * Declares per-record upload conversion. A SyncRecordInfo becomes the outgoing payload.
 * PreUpdateValidations checks a result against the local record and returns a
 * PostSyncUpdateResult, and PostSyncUpdate asynchronously takes a result together with that
 * record.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Database;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public interface IUploadConversionContract<TUploadDto, TResultDto>
    {
        TUploadDto ConvertToPayload(SyncRecordInfo syncRecordInfo);
        Task PostSyncUpdate(TResultDto response, IDbModelsBase record);
        PostSyncUpdateResult PreUpdateValidations(TResultDto uploadResult, IDbModelsBase record);
    }
}
