/*
 * Reads and writes cycle group data records and their child field rows (standard, user-defined and
 * network-defined fields) through the DatabaseService inherited from ServicesBase, matching
 * columns with CriteriaBuilder. Readers filter by the given flags, which default to NotDeleted.
 * PersistAsync stores a record received from the server. It reuses the local Id of any stored row
 * with the same IdOnServer, marks the record synced and saves it. It then stamps each child field
 * with the parent's IdOnServer and saves it through the matching helper. GetGroupDatasets resolves
 * the cycles service, loads group data for every cycle of a savings group and flattens the results
 * into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;

// ReSharper disable once CheckNamespace
namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData
{
    // ReSharper disable once RedundantNameQualifier
    internal class CycleGroupDataService : ServicesBase, ICycleGroupDataService, ICycleGroupDataServiceTestHelper
    {
        /// <summary>
        /// Matches on the server id rather than the local Id; a missing row yields whatever
        /// GetSingleAsync returns for no match.
        /// </summary>
        public async Task<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData> GetCycleGroupData(int idOnServer, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            return await DatabaseService.GetSingleAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder.New().Add("IdOnServer", idOnServer), flags);
        }

        /// <summary>
        /// GetGroupDatasets passes a cycle's IdOnServer here as cycleId.
        /// </summary>
        public async Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetCycleGroupDatas(int cycleId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            return await DatabaseService.GetManyAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder.New().Add("CycleId", cycleId), flags);
        }

        /// <summary>
        /// groupDataId is the parent's IdOnServer, because PersistAsync stamps that value into
        /// GroupDataId.
        /// </summary>
        public async Task<List<StandardDefinedField>> GetCycleGroupDataStandardDfData(int groupDataId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            return await DatabaseService.GetManyAsync<StandardDefinedField>(CriteriaBuilder.New().Add("GroupDataId", groupDataId), flags);
        }

        public async Task<List<NetworkDefinedFields>> GetCycleGroupDataNdfData(int groupDataId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            return await DatabaseService.GetManyAsync<NetworkDefinedFields>(CriteriaBuilder.New().Add("GroupDataId", groupDataId), flags);
        }

        /// <summary>
        /// Empty criteria leave the Unsynced flag as the only filter, so unsynced rows from every
        /// cycle are returned.
        /// </summary>
        public async Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetUnSyncedCycleGroupDatasAsync()
        {
            return await DatabaseService.GetManyAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder.New(), DatabaseQueryFlags.Unsynced);
        }

        public async Task PersistAsync(Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData cycleGroupData)
        {
            // exceptions need to be handled by the caller...

            var groupData = await DatabaseService.GetSingleAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder.New().Add("IdOnServer", cycleGroupData.IdOnServer), DatabaseQueryFlags.NotDeleted);

            // Copying the local key ties the incoming object to the row already stored for this
            // server id, so the save targets that row.
            if (groupData != null)
            {
                cycleGroupData.Id = groupData.Id;
            }

            // Data handed to PersistAsync is treated as coming from the server, so it is flagged
            // synced before it is written.
            cycleGroupData.IsSynced = true;

            await DatabaseService.SaveAsync(cycleGroupData);

            if (cycleGroupData.SdfData != null)
            {
                foreach (var standardDefinedField in cycleGroupData.SdfData)
                {
                    // Children link to the parent by server id, not by local Id, which keeps them
                    // consistent with the GroupDataId queries above.
                    standardDefinedField.GroupDataId = cycleGroupData.IdOnServer;
                    await SaveStandardDefinedFieldAsync(standardDefinedField);
                }
            }

            if (cycleGroupData.UdfData != null)
            {
                foreach (var standardDefinedField in cycleGroupData.UdfData)
                {
                    standardDefinedField.GroupDataId = cycleGroupData.IdOnServer;
                    // SaveUDFAsync does no IdOnServer lookup, so user-defined fields keep whatever
                    // local Id they arrived with.
                    await SaveUDFAsync(standardDefinedField);
                }
            }

            if (cycleGroupData.NdfData != null)
            {
                foreach (var networkDefinedField in cycleGroupData.NdfData)
                {
                    networkDefinedField.GroupDataId = cycleGroupData.IdOnServer;
                    await SaveNetworkDefinedFieldAsync(networkDefinedField);
                }
            }
        }

        public async Task<IStandardDefinedField> GetStandardDefinedFieldByIdAsync(int idOnServer, DatabaseQueryFlags flags)
        {
            return await DatabaseService.GetSingleAsync<StandardDefinedField>(CriteriaBuilder.New().Add("IdOnServer", idOnServer), flags);
        }

        /// <summary>
        /// All three columns must match; screenType separates otherwise identical field ids on the
        /// same group data.
        /// </summary>
        public async Task<IStandardDefinedField> GetDFFieldByGroupDataIdAndFieldIdAsync(int groupDataId, int fieldId, int screenType, DatabaseQueryFlags flags)
        {
            return await DatabaseService.GetSingleAsync<StandardDefinedField>(CriteriaBuilder.New()
                .Add("GroupDataId", groupDataId)
                .Add("FieldId", fieldId)
                .Add("ScreenType", screenType), flags);
        }

        /// <summary>
        /// pnId is matched against the PrivateNetworkId column together with group data and field
        /// ids.
        /// </summary>
        public async Task<INetworkDefinedFields> GetNetworkDefinedFieldByPnIdGroupDataIdAndFieldIdAsync(int pnId, int groupDataId, int fieldId, DatabaseQueryFlags flags)
        {
            return await DatabaseService.GetSingleAsync<NetworkDefinedFields>(CriteriaBuilder.New()
                .Add("PrivateNetworkId", pnId)
                .Add("GroupDataId", groupDataId)
                .Add("FieldId", fieldId), flags);
        }

        public async Task SaveUDFAsync(StandardDefinedField field)
        {
            try
            {
                field.IsSynced = true;
                await DatabaseService.SaveAsync(field);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task SaveStandardDefinedFieldAsync(IStandardDefinedField field)
        {
            try
            {
                // This uses the same local-key reuse as PersistAsync, keyed on the field's
                // IdOnServer.
                var sdf = await GetStandardDefinedFieldByIdAsync(field.IdOnServer, DatabaseQueryFlags.NotDeleted);
                if (sdf != null)
                {
                    field.Id = sdf.Id;
                }

                field.IsSynced = true;
                // The as-cast gives null when the field is some other IStandardDefinedField
                // implementation.
                await DatabaseService.SaveAsync(field as StandardDefinedField);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private async Task SaveNetworkDefinedFieldAsync(NetworkDefinedFields field)
        {
            // exceptions handled by caller...

            var ndf = await DatabaseService.GetSingleAsync<NetworkDefinedFields>(CriteriaBuilder.New().Add("IdOnServer", field.IdOnServer), DatabaseQueryFlags.NotDeleted);

            if (ndf != null)
            {
                field.Id = ndf.Id;
            }

            field.IsSynced = true;
            await DatabaseService.SaveAsync(field);
        }

        public async Task<List<ICycleGroupData>> GetGroupDatasets(ISavingsGroup savingsGroup)
        {
            var cycleGroupDatas = new List<ICycleGroupData>();

            // A null or empty cycle list fails the Count check, so an empty list is returned.
            var cycles = await Mvx.Resolve<ICyclesService>().GetGroupCyclesAsync(savingsGroup.IdOnServer);
            if (cycles?.Count > 0)
            {
                foreach (var cycle in cycles)
                {
                    // This assigns onto each cycle object, so the loaded cycles also carry their
                    // group data afterwards.
                    cycle.GroupData = await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDatas(cycle.IdOnServer);

                    if (cycle.GroupData?.Count > 0)
                    {
                        // Data from all cycles is concatenated in cycle order; for example, cycles
                        // holding 2 and 3 records give a list of 5.
                        cycleGroupDatas.AddRange(cycle.GroupData.ToArray());
                    }
                }
            }

            return cycleGroupDatas;
        }
    }
}
