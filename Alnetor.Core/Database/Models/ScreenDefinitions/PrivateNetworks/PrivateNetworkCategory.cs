/*
 * Category inside a private network, linked through PrivateNetworkId with ObtainValueFromParent
 * true and parent field IdOnServer. Its fields come from JSON "ndfList" and are not stored as a
 * column.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    [ForeignKey(typeof(PrivateNetwork),"PrivateNetworkId", true)]
    public class PrivateNetworkCategory : DbModelsBase, IScreenCategory
    {
        public string Name { get; set; }

        [JsonProperty("ndfList")]
        [Ignore]
        public List<PrivateNetworkScreenField> Ndfs { get; set; }

        public int PrivateNetworkId { get; set; }
    }
}
