using System;
using System.Globalization;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.PlatformFunctionality;

namespace Alnetor.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The "u" format gives a sortable universal form, for example 2020-03-05 14:07:00Z.
        /// </summary>
        public static string ToApiUniversalFormat(this DateTime date)
        {
            return date.ToString("u");
        }

        public static string ToDFDateFormat(this DateTime date)
        {
            // Fixed numeric form, for example 2020-03-05, whatever the culture.
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Should be used by any date that is formatted for displaying on a user's screen.
        /// Especially required for iOS displays, which need to bow to device and language preferences.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string ToDisplayDateFormat(this DateTime date)
        {
            var platformService = Ioc.Resolve<IPlatformFunctionalityService>();
            try
            {
                if (platformService.Platform == Enums.Platforms.iOS)
                {
                    var localDateTimeFormatter = MvvmCross.Platform.Mvx.Resolve<IDeviceLocalDateTimeFormatService>();
                    return localDateTimeFormatter.ConvertToDeviceShortDateFormat(date);
                }
                else
                {
                    // Other platforms use the short date pattern of the current culture.
                    return date.ToString("d", CultureInfo.CurrentCulture);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
