/*
 * Parses numeric text with a given culture and rebuilds it as grouped, culture-formatted decimal
 * text, optionally with a trailing percent sign, and also turns such text back into plain
 * decimals. FormatValue parses through StringToDecimal, truncates and formats through
 * ConvertToFormatedDecimalString, and for "decimalPercentage" fields passes the result through
 * AddPercentageSign, which parses and formats it once more. Digit counting and unformatting read
 * CultureInfo.CurrentCulture rather than the culture passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Alnetor.Core
{
    public class FormatingService : IFormatingService
    {
        public string FormatValue(string val,string fieldType,int? decimalPlaces,CultureInfo culture)
        {
            decimal value = StringToDecimal(val,culture);
            int defaultDecpCount = 0;
            if (decimalPlaces.HasValue)
            {
                defaultDecpCount = decimalPlaces.GetValueOrDefault(0);
            }
            var result = ConvertToFormatedDecimalString(value,defaultDecpCount,culture);
            // Only the exact text "decimalPercentage" appends the sign; any other or null
            // fieldType returns the formatted number alone.
            if (fieldType != null && fieldType == "decimalPercentage")
                return AddPercentageSign(result, defaultDecpCount,culture);
            else
                return result;

        }

		public string GetUnformattedDecimalString(string text)
        {
            
            if (string.IsNullOrEmpty(text))
                return text;

            // A percent sign anywhere causes the last character to be dropped, so "12.5%" becomes
            // "12.5".
            if (text.Contains("%"))
            {
                text = text.Substring(0, text.Length - 1);
            }
            System.Globalization.NumberFormatInfo nfi = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            return decimal.Parse(text, nfi).ToString();
        }
        
        public decimal GetAmountFromString(string text)
        {
            string s = text;
            // Null, empty or whitespace text counts as zero instead of an error.
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            decimal d;

            if (decimal.TryParse(GetUnformattedDecimalString(text), out d))
            {
                return d;
            }

            throw new Exception(string.Format(AppResources.ParseError, s));
        }

        /// <summary>
        /// Counts digits after the current culture's decimal separator: "12.50" gives 2, while "12"
        /// or text with two separators gives 0.
        /// </summary>
        public int getDecimalPlace(string inputValue)
        {
            char decimalSeparater = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
            var strArray = inputValue.Split(decimalSeparater);
            if (strArray.Count() != 2)
            {
                return 0;
            }
            return strArray[1].Length;
        }

        public string ConvertToFormatedDecimalString(decimal inputValue, int decimalPlaceCount, CultureInfo culture)
        {
            
            // The digit count comes from the value's own current-culture text, not from
            // decimalPlaceCount: 12.345 gives 3, so ceiling is 1000, 12345/1000 is kept and "N3"
            // prints "12.345".
            var temp = getDecimalPlace(inputValue.ToString());
            decimal ceiling = Convert.ToDecimal(Math.Pow(10, temp));
            return (Math.Truncate(inputValue * ceiling) / ceiling).ToString("N" + temp.ToString(), culture);
        }

        public string AddPercentageSign(string inputString, int decimalPlacesCount,CultureInfo culture)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                // Empty input is treated as zero, so it returns "0" with the sign appended.
                return AddPercentageSign("0", decimalPlacesCount,culture);
            }
            decimal dec = StringToDecimal(inputString,culture);
            return ConvertToFormatedDecimalString(dec, decimalPlacesCount, culture) + "%";
            
        }

        private decimal StringToDecimal(string inputString,CultureInfo culture)
        {
            try
            {
                // Null or empty text yields 0; a FormatException is rethrown with the offending
                // text, while other parse exceptions pass through unchanged.
                if (string.IsNullOrEmpty(inputString))
                {
                    return 0;
                }
                NumberFormatInfo nfi = culture.NumberFormat;
                return decimal.Parse(inputString, nfi);
            }
            catch (FormatException)
            {

                throw new FormatException("Unable to convert value '"+inputString+"' to a decimal");
            }
            
        }
    }
}
