/*
 * Loads private networks, their categories and their screen fields from the local database, one
 * GetManyAsync query per level, with criteria naming the parent's id. The public methods return
 * the stored model lists cast to their interfaces, in a new list each time.
 * GetPrivateNetworksWithFieldsAsync builds the whole tree by filling each network's Categories and
 * each category's Ndfs, and it awaits every query in turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.PrivateNetworks
{
    /// <summary>
    /// Reads the stored private networks; categories and fields are linked by the network's and the
    /// category's IdOnServer.
    /// </summary>
    internal class PrivateNetworksService : ServicesBase, IPrivateNetworksService
    {
        public async Task<List<IPrivateNetwork>> GetPrivateNetworksAsync()
        {
            // An empty CriteriaBuilder selects every stored network, and Cast plus ToList build a
            // new list of interface references to the same models.
            return (await DatabaseService.GetManyAsync<PrivateNetwork>(CriteriaBuilder.New())).Cast<IPrivateNetwork>().ToList();
        }

        public async Task<List<IPrivateNetworkScreenField>> GetPrivateNetworkScreenFields(int categoryId)
        {
            return (await GetFieldsAsync(categoryId)).Cast<IPrivateNetworkScreenField>().ToList();
        }

        public async Task<List<IScreenCategory>> GetPrivateNetworkCategories(int privateNetworkId)
        {
            return (await GetCategoriesAsync(privateNetworkId)).Cast<IScreenCategory>().ToList();
        }

        /// <summary>
        /// For N networks holding C categories in all, this issues 1 + N + C queries; for example,
        /// 2 networks with 3 categories each make 1 + 2 + 6 = 9.
        /// </summary>
        public async Task<List<IPrivateNetwork>> GetPrivateNetworksWithFieldsAsync()
        {
            var networks = await DatabaseService.GetManyAsync<PrivateNetwork>(CriteriaBuilder.New());
            foreach (var network in networks)
            {
                // The lists are assigned to the concrete models before the cast, so the returned
                // interfaces point to the same objects and carry the filled Categories and Ndfs.
                network.Categories = await GetCategoriesAsync(network.IdOnServer);
                foreach (var category in network.Categories)
                    category.Ndfs = await GetFieldsAsync(category.IdOnServer);
            }
            return networks.Cast<IPrivateNetwork>().ToList();
        }

        public Task<PrivateNetwork> GetPrivateNetworkAsync(int idOnServer)
        {
            // Matches on IdOnServer rather than a local key; GetSingleAsync decides what is
            // returned when no row, or more than one row, matches.
            return DatabaseService.GetSingleAsync<PrivateNetwork>(CriteriaBuilder.New().Add("IdOnServer", idOnServer));
        }

        /// <summary>
        /// The parameter is compared with the PrivateNetworkId column; the tree builder passes a
        /// network's IdOnServer here.
        /// </summary>
        private Task<List<PrivateNetworkCategory>> GetCategoriesAsync(int privateNetworkId)
        {
            return DatabaseService.GetManyAsync<PrivateNetworkCategory>(CriteriaBuilder.New().Add("PrivateNetworkId", privateNetworkId));
        }

        private Task<List<PrivateNetworkScreenField>> GetFieldsAsync(int categoryId)
        {
            return DatabaseService.GetManyAsync<PrivateNetworkScreenField>(CriteriaBuilder.New().Add("CategoryId", categoryId));
        }
    }
}
