/*
 * Pads a non-negative number below a limit with leading zeros. By default the limit is 1000 and
 * the width is 4, and a numeric parameter sets both.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace Alnetor.Core.Converters
{
    public class ZeroPrefixValueConverter : MvxValueConverter<int, string>
    {
        private const int defalutMaxValue = 1000;

        private const int defaultLength = 4;

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            int maxValue = defalutMaxValue;

            int length = defaultLength;

            if (parameter != null)
            {
                var parameterString = parameter.ToString();

                // The parameter's digit count becomes the width. If the parameter is not a number,
                // TryParse sets maxValue to 0, so no value is padded.
                if (int.TryParse(parameterString, out maxValue))
                    length = parameterString.Length; 
            }

            // With parameter "100", 7 becomes "007" and 150 stays "150". With no parameter, 42
            // becomes "0042". Negative values are never padded.
            if (value >= 0 && value < maxValue)
                return value.ToString().PadLeft(length,'0');

            return value.ToString();
        }
    }
}
