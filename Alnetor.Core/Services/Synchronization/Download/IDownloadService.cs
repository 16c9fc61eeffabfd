using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Download
{
    /// <summary>
    /// Interface to the data download service. 
    /// 
    /// Contract:
    /// The service must accept requests to perform downloads.
    /// The service must save any downloaded data to the local database.
    /// The service must report any errors to the caller.
    /// The service must report success (without error) to the caller.
    /// Each method downloads one category of reference or group data.
    /// </summary>
    public interface IDownloadService
    {
        /// <summary>
        /// Each method completes only after the downloaded data has been saved locally; errors
        /// surface as a faulted task.
        /// </summary>
        Task AppDictionariesDownload();
        Task TrainerDownload();
        Task GroupsDownload();
        Task ScreenDefinitionDownload();

    }
}
