using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Download
{
    /// <summary>
    /// Each method downloads one category of reference or group data.
    /// </summary>
    public interface IDownloadService
    {
        Task AppDictionariesDownload();
        Task TrainerDownload();
        Task ScreenDefinitionDownload();
        Task GroupsDownload();
    }
}
