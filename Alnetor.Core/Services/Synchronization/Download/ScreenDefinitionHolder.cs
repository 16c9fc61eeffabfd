/*
 * Holds the screen definitions collected during a download: standard screen categories and fields,
 * private networks with their own categories and fields, and the field options. It carries data
 * only and has no behaviour of its own.
 */
using System.Collections.Generic;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class ScreenDefinitionHolder
    {
        /// <summary>
        /// Every list starts empty rather than null, so callers can add to or iterate any of them
        /// without a null check.
        /// </summary>
        public List<StandardScreenCategory> StandardFieldCategories { get; set; } = new List<StandardScreenCategory>();
        public List<StandardScreenDataField> StandardFields { get; set; } = new List<StandardScreenDataField>();
        public List<PrivateNetwork> PrivateNetworks { get; set; } = new List<PrivateNetwork>();
        public List<PrivateNetworkCategory> PrivateNetworkCategories { get; set; } = new List<PrivateNetworkCategory>();
        public List<PrivateNetworkScreenField> PrivateNetworkFields { get; set; } = new List<PrivateNetworkScreenField>();
        public List<ScreenFieldOptions> Options { get; set; } = new List<ScreenFieldOptions>();
    }
}
