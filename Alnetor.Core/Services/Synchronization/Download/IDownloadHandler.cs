/*
 * Declares a three-step download pipeline against EndPoint: Download yields a download DTO,
 * ConvertResult maps it to a result DTO, and SaveDownloadResult stores that result.
 */
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public interface IDownloadHandler<TDownloadDto, TResultDto>
    {
        string EndPoint { get; }
        Task<TDownloadDto> Download();
        Task<TResultDto> ConvertResult(TDownloadDto downloadDto);
        Task SaveDownloadResult(TResultDto results);
    }
}
