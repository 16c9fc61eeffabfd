using System.Collections.Generic;
using System.Threading.Tasks;
using RENNOTIA.Mobile.HttpLib;
using Alnetor.Core.Database.Models.SavingsGroups;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation
{
    /// <summary>
    /// Selects the records pending upload.
    /// </summary>
    public interface IDataSetService
    {
        /// <summary>
        /// Get all cycles whose data must be uploaded
        /// </summary>
        /// <returns></returns>
        Task<List<Cycle>> GetCyclesForUpload();

        /// <summary>
        /// Get all datasets whose data must be uploaded
        /// </summary>
        /// <returns></returns>
        Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetDataSetsForUpload();

        /// <summary>
        /// Network-defined fields of one dataset.
        /// </summary>
        Task<List<NetworkDefinedFields>> GetNdfsForUpload(int groupDataId);

        Task<List<StandardDefinedField>> GetSdfsForUpload(int groupDataId);

        /// <summary>
        /// Returns the same type as the SDF query; the UDF filter is different.
        /// </summary>
        Task<List<StandardDefinedField>> GetUdfsForUpload(int groupDataId);
    }
}
