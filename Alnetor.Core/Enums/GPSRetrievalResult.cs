/*
 * GPS retrieval outcomes; the values skip 3, running 1, 2, 4, 5, 6.
 */
namespace Alnetor.Core.Enums
{
    public enum GPSRetrievalResult
    {
        ShowGPSSetting = 1,
        RequestPermission = 2,        
        DeviceLocationSharingOff = 4,        
        AutoGPSStarted = 5,
        GPSNotSupported = 6
    }
}
