/*
 * Each query starts from an empty CriteriaBuilder, adds column matches where it needs them, and
 * returns the task from DatabaseService.GetManyAsync without awaiting it. Cycles and datasets are
 * chosen by the Unsynced flag alone. The field queries take the rows of one dataset instead,
 * matching the given groupDataId against the GroupDataId column. The Sdf and Udf queries share one
 * private helper that differs only by screen type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums.Screens;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;

namespace Alnetor.Core.Services.SavingsGroups.DatasetManipulation
{
    /// <summary>
    /// The upload queries: unsynced cycles and datasets, and every non-deleted field of a dataset,
    /// so a screen is uploaded whole.
    /// </summary>
    internal class DataSetService : ServicesBase, IDataSetService
    {
        public Task<List<Cycle>> GetCyclesForUpload()
        {
            return DatabaseService.GetManyAsync<Cycle>(CriteriaBuilder.New(), DatabaseQueryFlags.Unsynced);
        }

        public Task<List<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>> GetDataSetsForUpload()
        {
            return DatabaseService.GetManyAsync<Alnetor.Core.Database.Models.SavingsGroups.CycleGroupData>(CriteriaBuilder.New(), DatabaseQueryFlags.Unsynced);
        }

        public Task<List<NetworkDefinedFields>> GetNdfsForUpload(int groupDataId)
        {
            // Unlike the cycle and dataset queries, no flag is passed, so the GroupDataId match is
            // the only criterion given.
            return DatabaseService.GetManyAsync<NetworkDefinedFields>(CriteriaBuilder.New().Add("GroupDataId", groupDataId));
        }

        public Task<List<StandardDefinedField>> GetSdfsForUpload(int groupDataId)
        {
            return GetFieldsAsync(groupDataId, ScreenType.Sdf);
        }

        public Task<List<StandardDefinedField>> GetUdfsForUpload(int groupDataId)
        {
            return GetFieldsAsync(groupDataId, ScreenType.Udf);
        }

        private Task<List<StandardDefinedField>> GetFieldsAsync(int groupDataId, ScreenType screenType)
        {
            // The screen type is added as its int value, so the criteria hold a number rather than
            // the enum.
            return DatabaseService.GetManyAsync<StandardDefinedField>(CriteriaBuilder.New()
                .Add("GroupDataId", groupDataId).Add("ScreenType", (int)screenType));
        }
    }
}
