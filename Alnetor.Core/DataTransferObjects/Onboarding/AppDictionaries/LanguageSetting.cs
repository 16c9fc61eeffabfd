/*
 * Dictionary entry holding a locale's separator and date and currency format strings, kept as
 * plain text with no parsing or checks here.
 */
using Alnetor.Core.Database.Attributes;

namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    public class LanguageSetting : AppDictionaryBase
    {
        public string Locale { get; set; }

        public string DecimalSeparator { get; set; }

        public string DigitGrouping { get; set; }

        public string InputFormatSc { get; set; }

        public string DisplayFormatSc { get; set; }

        public string ExampleDateFormat { get; set; }

        public string ExampleCurrencyFormat { get; set; }
    }
}
