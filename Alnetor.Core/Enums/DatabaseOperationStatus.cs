/*
 * Status codes for a database operation; the default 0 matches neither member.
 */
namespace Alnetor.Core.Enums
{
    public enum DatabaseOperationStatus
    {
        Success = 1,
        Failed = 2
    }
}
