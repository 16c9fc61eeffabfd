/*
 * Holds lists of savings groups, cycles, cycle group data and three sets of defined fields, each
 * starting empty; it has no behavior, so callers fill and read the lists directly.
 */
using System.Collections.Generic;
using Alnetor.Core.Database.Models.SavingsGroups;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class GroupsHolder
    {
        public List<SavingsGroup> Groups{get;set;}=new List<SavingsGroup>();
        public List<Cycle> Cycles{get;set;} = new List<Cycle>();
        public List<CycleGroupData> DataSets { get; set; } = new List<CycleGroupData>();
        /// <summary>
        /// Udfs and Sdfs share the StandardDefinedField type, so only the property used tells the
        /// two sets apart.
        /// </summary>
        public List<StandardDefinedField> Udfs{get;set;} = new List<StandardDefinedField>();
        public List<StandardDefinedField> Sdfs { get; set; } = new List<StandardDefinedField>();
        public List<NetworkDefinedFields> Ndfs{get;set;} = new List<NetworkDefinedFields>();
    }
}
