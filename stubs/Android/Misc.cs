// Stand-in for Android: Android.Graphics, Android.Text, Android.Util, Android.Webkit and
// Android.Locations (the location manager reports the fix the device is given) and Android.Net (the device's
// network, which the device can switch off, and Uri).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Graphics
{
    /// <summary>
    /// Imitates a handful of Android types. LocationManager.Instance and
    /// ConnectivityManager.Instance are single shared objects. ReportFix hands every registered
    /// listener a new gps Location, and Connected decides whether ActiveNetworkInfo is null.
    /// </summary>
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Verbose(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + " " + msg);
            // Returns 0 here, whereas Android's Log.v returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebSettings Settings { get; } = new WebSettings();
        public string Data { get; private set; }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Data = data;
    }
}

namespace Android.Locations
{
    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2
    }

    public enum Power
    {
        Low = 1,
        Medium = 2,
        High = 3
    }

    public enum Availability
    {
        OutOfService,
        TemporarilyUnavailable,
        Available
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>The device's GPS: listeners get each fix the device is given (ReportFix).</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();

        public static LocationManager Instance { get; } = new LocationManager();

        /// <summary>
        /// Always gps in this stub, whatever the criteria and enabledOnly. Android can pick another
        /// provider or return null.
        /// </summary>
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;

        public bool IsProviderEnabled(string provider) => provider == GpsProvider;

        /// <summary>
        /// minTime and minDistance are ignored here, unlike Android, which throttles updates by
        /// them.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (_listeners)
                if (!_listeners.Contains(listener))
                    _listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners) _listeners.Remove(listener);
        }

        public void ReportFix(double latitude, double longitude)
        {
            ILocationListener[] listeners;
            lock (_listeners) listeners = _listeners.ToArray();
            foreach (var listener in listeners)
                listener.OnLocationChanged(new Location(GpsProvider) { Latitude = latitude, Longitude = longitude });
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public static ConnectivityManager Instance { get; } = new ConnectivityManager();

        /// <summary>Set by the device; the network is up unless it is switched off.</summary>
        public bool Connected { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => Connected ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }

    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}
