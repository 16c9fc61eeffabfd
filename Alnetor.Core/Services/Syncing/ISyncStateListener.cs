/*
 * Write-only hook through which a listener receives SyncStateInformation.
 */
namespace Alnetor.Core.Services.Syncing
{
    public interface ISyncStateListener
    {
        SyncStateInformation SyncStateInformation { set; }
    }
}
