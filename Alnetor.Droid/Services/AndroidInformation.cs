using Alnetor.Core.Services.Device;

namespace Alnetor.Droid.Services
{
    /// <summary>
    /// The core's version and build time (from Information) plus the app's own version and the
    /// device's Android level.
    /// </summary>
    public class AndroidInformation : Information, IInformation
    {
        public string DeviceAppVersion => typeof(AndroidInformation).Assembly.GetName().Version.ToString();

        public string DevicePlatform => "Android";

        public string DeviceSoftwareVersion => ((int)Android.OS.Build.VERSION.SdkInt).ToString();

        /// <summary>
        /// Nothing in the app reads it, and the device it runs on draws nothing, so it is empty.
        /// </summary>
        public string ScreenResolution => string.Empty;
    }
}
