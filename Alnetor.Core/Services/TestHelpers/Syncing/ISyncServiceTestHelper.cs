/*
 * Declares test entry points that download trainers, groups, screens or everything, each as an
 * awaitable task.
 */
using Alnetor.Core.InversionOfControl;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.TestHelpers.Syncing
{
    public interface ISyncServiceTestHelper
    {
        Task DownloadTrainersAsync();
        Task DownloadGroupsAsync();
        IIocWrapper Resolver { get; set; }
        Task DownloadScreensAsync();
        Task DownloadAllAsync();
    }
}
