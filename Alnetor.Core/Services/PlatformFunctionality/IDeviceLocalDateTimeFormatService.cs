/*
 * Converts a DateTime to the device short date format, and a date string back to a DateTime.
 */
using System;

namespace Alnetor.Core.Services.PlatformFunctionality
{
    public interface IDeviceLocalDateTimeFormatService
    {
        string ConvertToDeviceShortDateFormat(DateTime inputDateTime);
        DateTime NSDateToDateTime(string date);
    }
}
