/*
 * Groups network field values under one network: JSON "id" fills PrivateNetworkId, and "ndfData"
 * fills the list that CycleGroupData copies into NdfData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    public class PrivateNetworkDefinedFields : IPrivateNetworkDefinedFields
    {
        [JsonProperty("ndfData")]
        public List<NetworkDefinedFields> networkDefinedFields { get; set; }

        [JsonProperty("id")]
        public int PrivateNetworkId { get; set; }
    }
}
