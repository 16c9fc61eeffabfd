/*
 * JSON wrapper reading "privatenetworkList" into a list of private networks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    public class ListOfPrivateNetworks
    {
        [JsonProperty("privatenetworkList")]
        public List<PrivateNetwork> PrivateNetworksList { get; set; }
    }
}
