/*
 * Reports location and GPS state flags, opens GPS settings, requests location permission and
 * raises AuthorizationChanged; ObtainedLocation is the only one callers can set.
 */
using System;

namespace Alnetor.Core.Services.PlatformFunctionality
{
    public interface ILocationHelper
    {
        event EventHandler<AuthorizationEventArgs> AuthorizationChanged;

        bool LocationEnabled { get; }

        bool OnDemandPermissionGranted { get; }

        bool AuthorizationChangedRegistered { get; }
        void OpenGPSSettings();
        void GetLocationPermission();
        bool ObtainedLocation { get; set; }
        bool DeviceSupportsGPS { get; }
        bool GPSIsEnabled { get; }
    }
}
