/*
 * Navigation modes, numbered 1 to 3 starting from PopAllButRoot.
 */
namespace Alnetor.Core.Enums
{
    public enum NavigationMode
    {
        PopAllButRoot = 1,
        ReplaceTopView,
        OverlayTopView
    }
}
