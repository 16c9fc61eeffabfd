/*
 * Read-only device and app details: the integers Major, Minor, Build and Revision, version and
 * build-time strings, platform, OS version and screen resolution.
 */
namespace Alnetor.Core.Services.Device
{
    public interface IInformation
    {
        int Major     { get; }
        int Minor     { get; }
        int Build     { get; }
        int Revision  { get; }
        string CoreVersion   { get; }
        string DeviceAppVersion   { get; }
        string BuildTime  { get; }
        string DevicePlatform  { get; }        
        string DeviceSoftwareVersion { get; }
        string ScreenResolution { get; }
    }
}
