/*
 * Internal data access for CycleGroupData datasets: reads them by cycle or server id, reads their
 * standard and network defined fields, finds unsynced ones, persists them and lists a savings
 * group's datasets. A second, public interface offers direct standard-field lookup and save.
 */
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Services.Syncing.UpSync;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData
{
    internal interface ICycleGroupDataService 
    {
        /// <summary>
        /// Most reads default flags to NotDeleted, but the two lookups by group data id and field
        /// id take flags with no default, so callers must choose one.
        /// </summary>
        Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetCycleGroupDatas(int cycleId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted);
        Task<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData> GetCycleGroupData(int idOnServer, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted);
        Task<List<StandardDefinedField>> GetCycleGroupDataStandardDfData(int groupDataId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted);
        Task<List<NetworkDefinedFields>> GetCycleGroupDataNdfData(int groupDataId, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted);
        IIocWrapper Resolver { get; set; }

        Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetUnSyncedCycleGroupDatasAsync();
        Task PersistAsync(Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData cycleGroupData);

        Task<INetworkDefinedFields> GetNetworkDefinedFieldByPnIdGroupDataIdAndFieldIdAsync(int pnId, int groupDataId, int fieldId, DatabaseQueryFlags flags);

        /// <summary>
        /// screenType is an int, not the ScreenType enum, so a value from the enum must be cast,
        /// e.g. (int)ScreenType.Sdf is 3.
        /// </summary>
        Task<IStandardDefinedField> GetDFFieldByGroupDataIdAndFieldIdAsync(int groupDataId, int fieldId, int screenType, DatabaseQueryFlags flags);

        /// <summary>
        /// Takes the group object rather than an id and returns the datasets as ICycleGroupData.
        /// </summary>
        Task<List<ICycleGroupData>> GetGroupDatasets(ISavingsGroup savingsGroup);
    }


    //SHOULD ONLY BE IMPLEMENTED TO HELP WITH UNIT TESTING
    // DO NOT USE EXTERNALLY FOR  ANYTHING
    public interface ICycleGroupDataServiceTestHelper
    {
        Task<IStandardDefinedField> GetStandardDefinedFieldByIdAsync(int idOnServer, DatabaseQueryFlags flags);
        Task SaveStandardDefinedFieldAsync(IStandardDefinedField field);

        IIocWrapper Resolver { get; set; }
    }
}
