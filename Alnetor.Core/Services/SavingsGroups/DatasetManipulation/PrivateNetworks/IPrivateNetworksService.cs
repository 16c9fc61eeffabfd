/*
 * Declares lookups over private networks: a list of networks with or without their fields, one
 * network by server id, the screen categories of one network, and the screen fields of one
 * category. Fields are reached network, then category, then field.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.PrivateNetworks
{
    internal interface IPrivateNetworksService
    {
        Task<List<IPrivateNetwork>> GetPrivateNetworksAsync();
        Task<List<IPrivateNetworkScreenField>> GetPrivateNetworkScreenFields(int categoryId);
        Task<List<IScreenCategory>> GetPrivateNetworkCategories(int privateNetworkId);
        IIocWrapper Resolver { get; set; }
        Task<List<IPrivateNetwork>> GetPrivateNetworksWithFieldsAsync();
        Task<PrivateNetwork> GetPrivateNetworkAsync(int idOnServer);
    }
}
