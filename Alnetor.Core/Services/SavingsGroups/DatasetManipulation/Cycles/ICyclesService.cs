/*
 * Declares the cycle data contract. Lookups step from a group id to its latest cycle, then from
 * that cycle's server id to its latest group data, then from the group data's server id to its
 * standard and network-defined field lists. Save, persist, group-wide and unsynced queries work on
 * concrete Cycle models.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles
{
    internal interface ICyclesService
    {
        Task<ICycle> GetLatestCycle(int groupId);
        Task<ICycleGroupData> GetLatestGroupData(int cycleIdOnServer);
        Task<List<IStandardDefinedField>> GetLatestStandardDataFields(int groupDataIdOnServer);
        Task<List<INetworkDefinedFields>> GetLatestPnsDataFields(int groupDataIdOnServer);
        Task<ICycle> GetCycleAsync(int idOnServer);
        Task SaveAsync(Cycle cycle);
        IIocWrapper Resolver { get; set; }
        Task<List<Cycle>> GetGroupCyclesAsync(int groupId);
        Cycle GetCycleRecords(IDbModelsBase dbModelsBase);
        Task<List<Cycle>> GetUnSyncedAsync();
        Task PersistAsync(Cycle cycle);
    }
}
