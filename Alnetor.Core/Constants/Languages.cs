/*
 * Pairs culture tags with display names for six languages. Each Short constant holds a
 * language-region tag and each Full constant holds a display name, with French, Spanish and
 * Portuguese spelled in their own language.
 */
namespace Alnetor.Core.Constants
{
    public class Languages
    {
        public const string EnglishShort = "en-GB";
        public const string SwahiliShort = "sw-KE";
        public const string FrenchShort = "fr-FR";
        public const string PortugueseShort = "pt-PT";
        public const string SpanishShort = "es-ES";
        public const string SomaliShort = "so-SO";
        public const string EnglishFull = "English";
        public const string SwahiliFull = "Swahili";
        public const string FrenchFull = "Français";
        public const string SpanishFull = "Español";
        public const string PortugueseFull = "Português";
        public const string SomaliFull = "Somali";
    }
}
