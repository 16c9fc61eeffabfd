/*
 * Declares formatting helpers: formatting text by field type, decimal places and culture, parsing
 * amounts, removing formatting, formatting decimals, adding a percent sign and counting decimal
 * places.
 */
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using TalbeZo.Forms.Validation;

namespace Alnetor.Core
{
    public interface IFormatingService
    {
        string FormatValue(string val, string fieldType, int? decimalPlaces, CultureInfo culture);

        decimal GetAmountFromString(string text);

        string GetUnformattedDecimalString(string text);

        string ConvertToFormatedDecimalString(decimal  inputValue, int decimalPlaceCount, CultureInfo culture);

        string AddPercentageSign(string inputString, int decimalPlacesCount, CultureInfo culture);

        int getDecimalPlace(string inputValue);
    }
}
