/*
 * Supplies a British English culture, creating a new CultureInfo on every read.
 */
using System.Globalization;

namespace Alnetor.Core.Services.Localization
{
    static class LocalizationService
    {
        public static CultureInfo EnglishGreatBritain => new CultureInfo("en-GB");
    }
}
