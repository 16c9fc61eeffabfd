/*
 * Reads private-network screen field definitions from the database through the base class's
 * DbService, either every stored field or only the fields of one network. It supplies the
 * data-access half of a generic screen definer typed on PrivateNetworkCategory and
 * PrivateNetworkScreenField.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums.Screens;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;

namespace Alnetor.Core.Services.SavingsGroups.DataFieldScreens.ScreenDefiners
{
    internal class PrivateNetworksScreensDefiner : ScreenDefinerBase<PrivateNetworkCategory, PrivateNetworkScreenField>
    {
        private ScreenType udf;

        public PrivateNetworksScreensDefiner()
            : base()
        {
        }

        /// <summary>
        /// Unlike the per-network overload, this passes no criteria and no query flags.
        /// </summary>
        public override async Task<List<PrivateNetworkScreenField>> GetScreenFieldsAsync()
        {
            return await this.DbService.GetAllAsync<PrivateNetworkScreenField>();
        }

        protected override async Task<List<PrivateNetworkScreenField>> GetScreenFieldsAsync(int networkId)
        {
            // Matches rows by equality on PrivateNetworkId, so networkId 7 selects only fields
            // whose PrivateNetworkId is 7; NotDeleted then drops rows flagged as deleted.
            var builder = CriteriaBuilder.New()
                .Add("PrivateNetworkId", networkId, ConjunctionsEnum.And, Operators.Equal);
            return await this.DbService.GetManyAsync<PrivateNetworkScreenField>(builder, DatabaseQueryFlags.NotDeleted);
        }
    }
}
