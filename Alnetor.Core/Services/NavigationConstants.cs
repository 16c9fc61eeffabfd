/*
 * Holds two string keys, each equal to its own constant name.
 */
namespace Alnetor.Core.Services
{
    public class NavigationConstants
    {
        public const string NavigationMode = "NavigationMode";
        public const string NavigationModeType = "NavigationModeType";
    }
}
