/*
 * Sync directions: Download is 1, Upload 2.
 */
namespace Alnetor.Core.Enums.Syncing
{
    public enum SynchronizationMode
    {
        Download = 1,
        Upload
    }
}
