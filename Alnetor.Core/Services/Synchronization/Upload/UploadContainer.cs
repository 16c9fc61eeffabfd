using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Api;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    /// <summary>
    /// This container defines the necessary components to perform an upload sync operation
    /// </summary>
    public class UploadContainer<TUploadDto, TUploadResult> : ISyncContainer<TUploadDto, TUploadResult>
    {
        /// <summary>
        /// Holds the upload settings for one record type: where it is sent, how records are
        /// converted, and which handler supplies the data.
        /// </summary>
        public string UploadApiEndpoint { get; set; }
        public IUploadConversionContract<TUploadDto, TUploadResult> UploadConversionContract { get; set; }
        public IUploadDataHandler UploadDataHandler { get; set; }
    }
}
