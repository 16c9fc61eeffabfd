/*
 * Holds one database constant, NewId, whose value is -1.
 */
namespace Alnetor.Core.Constants
{
    public class DatabaseConstants
    {
        public const int NewId = -1;
    }
}
