using System;
using System.Globalization;
using Android.Net;
using Android.OS;
using Alnetor.Core.Enums;
using Alnetor.Core.Services.PlatformFunctionality;

namespace Alnetor.Droid.Services.Connectivity
{
    /// <summary>
    /// Android facts for the core: connection state, the UI language and the SDK level, and one
    /// timeout at a time that runs on the UI thread unless DisableTimer cancels it first.
    /// </summary>
    public class PlatformFunctionalityService : IPlatformFunctionalityService
    {
        private Java.Lang.Runnable _pendingTimeOut;

        public bool ConnectionExists
            => ((ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService))
                .ActiveNetworkInfo?.IsConnected == true;

        /// <summary>
        /// The language part of the UI culture that the language screen sets, for example "en".
        /// </summary>
        public string ActiveLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        /// <summary>
        /// On Android the major number is the SDK level.
        /// </summary>
        public bool CheckSystemVersion(int major, int minor)
        {
            return (int)Build.VERSION.SdkInt >= major;
        }

        public Platforms Platform => Platforms.Android;

        public ILocationHelper LocationHelper { get; set; }

        /// <summary>
        /// The timeout is in milliseconds; a later call replaces an earlier one that has not run.
        /// </summary>
        public void SetTimeOut(Action callback, double timeout)
        {
            Java.Lang.Runnable runnable = null;
            runnable = new Java.Lang.Runnable(() =>
            {
                if (_pendingTimeOut != runnable)
                {
                    return;
                }
                _pendingTimeOut = null;
                callback();
            });
            _pendingTimeOut = runnable;
            new Handler().PostDelayed(runnable, (long)timeout);
        }

        public void DisableTimer()
        {
            _pendingTimeOut = null;
        }

        /// <summary>
        /// Runtime permissions came with Android 6.0 (SDK 23).
        /// </summary>
        public bool SupportsOnDemandPermissions => CheckSystemVersion((int)BuildVersionCodes.M, 0);
    }
}
