/*
 * Sync directions; the only member, Up, has the value 0.
 */
namespace Alnetor.Core.Enums.Syncing
{
    public enum SyncTypes
    {
        Up
    }
}
