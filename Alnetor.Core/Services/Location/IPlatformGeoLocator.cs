/*
 * Platform geolocation surface: a one-off GetPositionAsync, start and stop of listening with
 * PositionChanged events, and flags for accuracy, availability, background updates and listening.
 */
using System;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Location
{
    public interface IPlatformGeoLocator
    {
        event EventHandler<PositionEventArgs> PositionChanged;

        bool AllowsBackgroundUpdates { get; set; }

        bool IsListening { get; set; }

        int DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync();

        bool IsGeolocationAvailable { get; set; }

        Task<object> StartListeningAsync(int locationSearchTimeOut, int v = 0);

        Task StopListeningAsync();
    }
}
