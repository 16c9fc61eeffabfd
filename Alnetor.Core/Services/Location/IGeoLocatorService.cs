/*
 * Combines a platform locator and a location helper to get the current position, start retrieval
 * with a GPSRetrievalResult outcome, raise LocationChanged, cancel listening and report permission
 * state. Locator and LocationHelper are settable, so platform implementations can be supplied.
 */
using Alnetor.Core.Enums;
using Alnetor.Core.Services.PlatformFunctionality;
using System;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Location
{
    public interface IGeoLocatorService
    {
        int LocationSearchTimeOut { get; } 

        IPlatformGeoLocator Locator { get; set; }

        ILocationHelper LocationHelper { get; set; }

        void CancelListening();

        Task<Position> GetCurrentLocationAsync();

        event EventHandler<LocationChangedEvent> LocationChanged;

        Task<GPSRetrievalResult> StartLocationRetrieval();

        Task AllowLocationServices(bool allow);

        bool IsPermissionIsDenied();

        bool GetAppPermissionState();
    }
}
