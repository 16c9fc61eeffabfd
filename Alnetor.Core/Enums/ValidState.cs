/*
 * Validity flag: Valid is 1, Invalid 2, so the default 0 is neither.
 */
namespace Alnetor.Core.Enums
{
    public enum ValidState
    {
        Valid = 1,
        Invalid
    }
}
