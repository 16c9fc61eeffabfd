/*
 * Platform identifiers: Android is 1 and iOS 2, so 0 is unnamed.
 */
namespace Alnetor.Core.Enums
{
    public enum Platforms
    {
        Android = 1,
        iOS
    }
}
