using System.Linq;
using Alnetor.Core.Database.Models.SavingsGroups;

namespace Alnetor.Core.Extensions
{
    public static class Models
    {
        /// <summary>
        /// Returns the first data set of the cycle, or null when the cycle, its GroupData list or
        /// that list is null or empty.
        /// </summary>
        public static CycleGroupData GetFirstDataSet(this Cycle cycle)
        {
            if (cycle == null)
            {
                return null;
            }

            if (cycle.GroupData == null)
            {
                return null;
            }

            if (cycle.GroupData.Count == 0)
            {
                return null;
            }

            return cycle.GroupData[0];
        }

        /// <summary>
        /// This method returns an <see cref="StandardDefinedField"/> with the given <paramref name="id"/> from the provided <paramref name="cycle"/>.
        /// If one or more of the two objects is null, or the requested SDF cannot be found in the <paramref name="cycle"/> object,
        /// the method will return null.
        /// </summary>
        /// <param name="cycle">
        /// The <see cref="Cycle"/> object with a data field that contains the requested <see cref="StandardDefinedField"/>
        /// </param>
        /// <param name="id">The Id of the requested SDF</param>
        /// <returns>
        /// Either null, or the requested <see cref="StandardDefinedField"/>
        /// </returns>
        public static StandardDefinedField FindSdfById(this Cycle cycle, int id)
        {
            // Goes through the first data set only; fields held in later data sets are never
            // searched.
            var sg = GetFirstDataSet(cycle);
            if (sg == null)
            {
                return null;
            }

            if (sg.SdfData == null)
            {
                return null;
            }

            // Returns the first match on GroupDataDataFieldId, or null when there is none.
            return sg.SdfData.FirstOrDefault(s => s.GroupDataDataFieldId == id);
        }

        /// <summary>
        /// Moves every SDF, NDF and UDF record from oldId to newId; a null groupData or a null list
        /// is skipped.
        /// </summary>
        public static void UpdateDfWithNewGroupDataId(this CycleGroupData groupData, int oldId, int newId)
        {
            if (groupData == null)
            {
                return;
            }

            if (groupData.SdfData != null)
            {
                foreach (var sdf in groupData.SdfData)
                {
                    // A record with another GroupDataId throws, and records already moved in this
                    // call keep newId, so a failure can leave the data set partly updated.
                    if (sdf.GroupDataId != oldId)
                    {
                        throw new System.InvalidOperationException("SDF update failed: Can only update records with the correct Old server Id");
                    }

                    sdf.GroupDataId = newId;
                }
            }

            if (groupData.NdfData != null)
            {
                foreach (var ndf in groupData.NdfData)
                {
                    if (ndf.GroupDataId != oldId)
                    {
                        throw new System.InvalidOperationException("NDF update failed: Can only update records with the correct Old server Id");
                    }

                    ndf.GroupDataId = newId;
                }
            }

            if (groupData.UdfData != null)
            {
                foreach (var udf in groupData.UdfData)
                {
                    if (udf.GroupDataId != oldId)
                    {
                        throw new System.InvalidOperationException("UDF update failed: Can only update records with the correct Old server Id");
                    }

                    udf.GroupDataId = newId;
                }
            }
        }
    }
}
