/*
 * Starts at 0, so Manual is the default; ManualCapture and GpsCapture are aliases.
 */
namespace Alnetor.Core.Enums.SavingsGroups
{
    public enum LocationCaptureMode
    {
        Manual,
        Automatic,
        ManualCapture = Manual,
        GpsCapture = Automatic
    }
}
