/*
 * Private network record with a name; its categories come in JSON under "categoryList" but are
 * marked Ignore, so they are not stored as a column.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Alnetor.Core.Extensions;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    public class PrivateNetwork : DbModelsBase, IPrivateNetwork
    {
        public string Name { get; set; }

        [JsonProperty("categoryList")]
        [Ignore]
        public List<PrivateNetworkCategory> Categories { get; set; }
    }
}
