/*
 * Bundles what one upload run needs: the API endpoint, the contract converting between upload DTO
 * and result, and the handler that supplies and saves records.
 */
namespace Alnetor.Core.Services.Synchronization.Upload
{
    public interface ISyncContainer<TUploadDto, TUploadResult>
    {
        string UploadApiEndpoint { get; set; }
        IUploadConversionContract<TUploadDto, TUploadResult> UploadConversionContract { get; set; }
        IUploadDataHandler UploadDataHandler { get; set; }
    }
}
