/*
 * Finds the device location through an injected platform locator and location helper.
 * StartLocationRetrieval checks permission, GPS support and GPS state, recording in settings the
 * first time the GPS-enabling screen is requested. It then subscribes PositionChanged and starts
 * listening. The first fix unsubscribes, stops the locator and raises LocationChanged, which
 * GetCurrentLocationAsync also raises for its single reading.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.Enums;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.Services.Settings;

namespace Alnetor.Core.Services.Location
{
    public class GeoLocatorService : IGeoLocatorService
    {
        public IPlatformFunctionalityService PlatformService => Ioc.Resolve<IPlatformFunctionalityService>();
        /// <summary>
        /// LocationHelper and Locator are assigned from outside and must be set before the methods
        /// that use them run.
        /// </summary>
        public ILocationHelper LocationHelper { get; set; }
        public IPlatformGeoLocator Locator { get; set; }
        private readonly ISettingsService settingsService = Ioc.Resolve<ISettingsService>();
        /// <summary>
        /// Passed to StartListeningAsync; Android takes its own build value and every other
        /// platform takes the iOS value.
        /// </summary>
        public int LocationSearchTimeOut
        {
            get
            {
                if (PlatformService.Platform == Platforms.Android)
                {
                    return Config.BuildSpecificVars.AndroidLocationTimeout;
                }
                return Config.BuildSpecificVars.IOSLocationTimeout;
            }
        }

        public event EventHandler<LocationChangedEvent> LocationChanged;
        public const string AskedPermission = "AskedPermission";
        public const string ShowedGPSEnablingScreen = "ShowedGPSEnablingScreen";

        public bool IsPermissionIsDenied()
        {
            return !GetAppPermissionState();
        }

        /// <summary>
        /// Platforms without on-demand permissions report granted; otherwise the helper's current
        /// grant state is returned.
        /// </summary>
        public bool GetAppPermissionState()
        {
            // for pre iOS 7 and older Android devices we don't need to request permission
            var result = true;
            if (PlatformService.SupportsOnDemandPermissions)
            {
                return LocationHelper.OnDemandPermissionGranted;
            }
            return result;
        }

        public async Task<Position> GetCurrentLocationAsync()
        {
            var result = await Locator.GetPositionAsync().ConfigureAwait(true);
            // Subscribers get one-shot readings through the same event as fixes from listening.
            LocationChanged?.Invoke(this, new LocationChangedEvent(result));
            return result;
        }

        public void CancelListening()
        {
            Locator.PositionChanged -= PositionChanged;
            Locator.StopListeningAsync();
        }

        public async Task AllowLocationServices(bool allow)
        {

        }

        /// <summary>
        /// Checks run in order: permission, GPS hardware, then GPS switched on. The first time GPS
        /// is off, the caller is told to show the setting and that is stored; later calls return
        /// DeviceLocationSharingOff.
        /// </summary>
        public async Task<GPSRetrievalResult> StartLocationRetrieval()
        {
            if (!GetAppPermissionState())
            {
                return GPSRetrievalResult.RequestPermission;
            }
            if (!LocationHelper.DeviceSupportsGPS)
            {
                return GPSRetrievalResult.GPSNotSupported;
            }
            if (!LocationHelper.GPSIsEnabled)
            {
                var alreadyShowedGPS = await ShowedGPSScreen().ConfigureAwait(true);
                if (alreadyShowedGPS)
                {
                    return GPSRetrievalResult.DeviceLocationSharingOff;
                }
                await RecordGPSScreenShown().ConfigureAwait(true);
                return GPSRetrievalResult.ShowGPSSetting;
            }
            // Cleared here and set again in PositionChanged, so the helper shows whether this run
            // has produced a fix.
            LocationHelper.ObtainedLocation = false;
            if (PlatformService.Platform == Platforms.iOS)
            {
                Locator.AllowsBackgroundUpdates = true;
            }
            // Detaching and stopping first keeps the handler from being attached twice when
            // retrieval restarts.
            if (Locator.IsListening)
            {
                Locator.PositionChanged -= PositionChanged;
                Locator.StopListeningAsync();
            }
            Locator.DesiredAccuracy = 50;
            Locator.PositionChanged += PositionChanged;
            // Blocks until the locator has started listening, so AutoGPSStarted is returned only
            // after listening has begun.
            AsyncHelper.RunSync(async () => await Locator.StartListeningAsync(LocationSearchTimeOut));
            return GPSRetrievalResult.AutoGPSStarted;
        }

        /// <summary>
        /// Handles only the first fix: it marks a location as obtained, detaches itself and stops
        /// the locator before raising LocationChanged.
        /// </summary>
        private void PositionChanged(object sender, PositionEventArgs e)
        {
            LocationHelper.ObtainedLocation = true;
            Locator.PositionChanged -= PositionChanged;
            Locator.StopListeningAsync();
            LocationChanged?.Invoke(this, new LocationChangedEvent(e.Position));
        }

        /// <summary>
        /// A missing setting, or a value that does not parse as a bool, counts as not shown; "True"
        /// or "true" count as shown.
        /// </summary>
        private async Task<bool> ShowedGPSScreen()
        {
            var settingValue = await settingsService.ReadAsync(ShowedGPSEnablingScreen).ConfigureAwait(true);
            if (settingValue == null)
            {
                return false;
            }
            bool result;
            if (bool.TryParse(settingValue.Value, out result))
            {
                return result;
            }
            return false;
        }

        private async Task RecordGPSScreenShown()
        {
            await settingsService.WriteAsync(ShowedGPSEnablingScreen, true).ConfigureAwait(true);
        }
    }

    public class LocationChangedEvent : EventArgs
    {
        public Position position { get; private set; }
        public LocationChangedEvent(Position position)
        {
            this.position = position;
        }
    }
}
