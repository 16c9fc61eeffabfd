/*
 * A binding converter that drops minus signs from text and passes text back unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace Alnetor.Core.Converters
{
    public class AbsoluteValueConverter : MvxValueConverter<String,String>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Removes every hyphen, not only a leading one, so "-5" becomes "5" and "2-3" becomes
            // "23". A null value throws.
            return value.Replace("-","");
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Returns the text as it is, so a removed minus sign is not restored.
            return value;
        }
    }
}
