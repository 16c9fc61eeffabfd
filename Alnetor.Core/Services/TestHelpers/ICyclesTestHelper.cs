/*
 * Declares test support for cycles: saving cycle data from a JSON string and exposing the cycles
 * upload provider.
 */
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Syncing.UpSync;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.TestHelpers
{
    public interface ICyclesTestHelper
    {
        Task SaveCycleDataAsync(string cycleJson);
        IIocWrapper Resolver { get; set; }
        IUpSyncProvider CyclesUpSyncProvider { get; }
    }
}
