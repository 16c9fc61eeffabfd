/*
 * Failure severities: Warning is 1, Error 2.
 */
namespace Alnetor.Core.Enums.Syncing
{
    public enum RecordFailureLevels
    {
        Warning = 1,
        Error
    }
}
