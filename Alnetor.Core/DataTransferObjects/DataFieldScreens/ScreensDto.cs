/*
 * Server payload of screen definitions: "udfModel" and "sdfModel" both map to category lists of
 * the same type, while "ndfModel" maps to private networks.
 */
using Newtonsoft.Json;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.DataTransferObjects.DataFieldScreens
{
    public class ScreensDto : DtoBase
    {
        [JsonProperty("udfModel")]
        public ListOfCategories Udfs { get; set; }

        [JsonProperty("sdfModel")]
        public ListOfCategories Sdfs { get; set; }

        [JsonProperty("ndfModel")]
        public ListOfPrivateNetworks Ndfs { get; set; }
    }
}
