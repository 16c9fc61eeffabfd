/*
 * A field value of one network, whose PrivateNetworkId is read from JSON "privateNetworkId".
 */
using Newtonsoft.Json;
using Alnetor.Core.Database.Attributes.ForeignKeys;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(CycleGroupData), "GroupDataId", true)]
    public class NetworkDefinedFields : DataFieldBase, INetworkDefinedFields
    {
        [JsonProperty("privateNetworkId")]
        public int PrivateNetworkId { get; set; }
    }
}
