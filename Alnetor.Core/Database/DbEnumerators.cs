/*
 * Wraps the shared deleted status as a nested enum with the same numeric value.
 */
using Alnetor.Core.Enums;

namespace Alnetor.Core.Database
{
    public static class DbEnumerators
    {
        public enum SystemStatus
        {
            DELETED = SystemStatuses.Deleted
        }
    }
}
