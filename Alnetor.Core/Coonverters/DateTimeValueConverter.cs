/*
 * Formats a DateTime for display, using the converter parameter as the format string.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace Alnetor.Core.Coonverters
{
    public class DateTimeValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter,
            CultureInfo cultureInfo)
        {
            // The default DateTime or a missing parameter gives an empty string. A format the
            // runtime rejects throws, and the catch falls back to the value's plain ToString().
            try
            {
                if (value == default(DateTime))
                    return string.Empty;

                if (parameter == null)
                    return string.Empty;

                var dateFormat = parameter.ToString();

                return value.ToString(dateFormat);
            }
            catch (Exception)
            {
                return value.ToString();
            }
        }
    }
}
