/*
 * Upsync outcomes Success 1, Error 2, Unknown 3; 0 is unnamed.
 */
namespace Alnetor.Core.Enums.Syncing
{
    public enum UpsyncResult
    {
        Success = 1,
        Error,
        Unknown
    }
}
