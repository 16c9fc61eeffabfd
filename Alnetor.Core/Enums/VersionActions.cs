/*
 * Version check actions, ordered Allow 1, Warn 2, Block 3.
 */
namespace Alnetor.Core.Enums
{
    public enum VersionActions
    {
        Allow = 1,
        Warn,
        Block
    }
}
