/*
 * Holds a single member, NotSynchronized, with value 1.
 */
namespace Alnetor.Core.Enums
{
    public enum RecordSynchronizationStatus
    {
        NotSynchronized = 1,
    }
}
