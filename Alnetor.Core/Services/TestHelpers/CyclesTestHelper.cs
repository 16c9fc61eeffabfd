/*
 * Development-only helpers for cycles. One method deserializes a Cycle from JSON and saves it
 * through the resolved ICyclesService; a property exposes that same service as an upload provider.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.Services.TestHelpers;

namespace Alnetor.Core.Services.TestHelpers
{
    internal class CyclesTestHelper : TestHelperBase, ICyclesTestHelper
    {
        public async Task SaveCycleDataAsync(string cycleJson)
        {
            var cycle = JsonConverter.Deserialize<Cycle>(cycleJson);
            await Resolver.Resolve<ICyclesService>().SaveAsync(cycle);
        }
        
        /// <summary>
        /// The "as" cast gives null if the resolved service does not implement IUpSyncProvider.
        /// </summary>
        public IUpSyncProvider CyclesUpSyncProvider => Resolver.Resolve<ICyclesService>() as IUpSyncProvider;
    }
}
