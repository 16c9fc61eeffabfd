/*
 * Declares a network id together with the list of network field values that belong to it.
 */
using System.Collections.Generic;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    interface IPrivateNetworkDefinedFields
    {
        int PrivateNetworkId { get; set; }
        List<NetworkDefinedFields> networkDefinedFields { get; set; }
    }
}
