/*
 * An IUpSyncProvider that also exposes a settable IIocWrapper Resolver.
 */
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.Syncing.UpSync.SyncServices
{
    public interface IDatasetsUpSyncService : IUpSyncProvider
    {
        IIocWrapper Resolver { get; set; }
    }
}
