/*
 * Declares the app's named colour palette: blue, white and grey shades, error and screen
 * backgrounds, warning text and button colours, side bar button text states, and enabled and
 * disabled button colours. Every colour is read-only.
 */
namespace Alnetor.Core.Services.UserInterface
{
    public interface IColorProviderService
    {
        Color StandardBlue { get; }
        Color White { get; }
        Color LightGray { get; }
        Color MediumLightGray { get; }
        Color DarkGray { get; }
        Color ErrorBackground { get; }
        Color ScreenBackground { get; }
        Color DisabledButton { get; }
        Color TitleBarTextColor { get; }
        Color WarningTextColor { get; }
        Color WarningButtonBackGroundColor { get; }
        Color WarningButtonTextColor { get; }
        Color SideBarButtonTextNormal { get; }
        Color SideBarButtonTextSelected { get; }
        Color SideBarButtonTextSelected2 { get; }
        Color EnabledButtonTextColor { get; }
        Color DisabledButtonTextColor { get; }
    }
}
