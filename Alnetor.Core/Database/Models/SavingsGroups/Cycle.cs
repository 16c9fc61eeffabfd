/*
 * Savings group cycle record, linked to its SavingsGroup through GroupId with the default parent
 * field IdOnServer and nothing copied from the parent. Member counts, the start date and starting
 * balances are plain stored columns.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.DataTransferObjects;
using Alnetor.Core.Services.Json;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(SavingsGroup),"GroupId")]
    public class Cycle : DbModelsBase, ICycle, IUploadDto
    {
        public int GroupId { get; set; }

        [JsonConverter(typeof(NullToZeroConverter))]
        public int CycleNumber { get; set; }

        public DateTime DateSavingsStarted { get; set; }

        public int GroupStatus { get; set; }

        public int MonitoredBy { get; set; }

        public int MembersAtStart { get; set; }

        public decimal PropertyAtStart { get; set; }

        public decimal SeedCapitalAtStart { get; set; }

        /// <summary>
        /// Marked Ignore, so the data sets are not a SQLite column, though JSON still carries them.
        /// </summary>
        [Ignore] 
        public List<CycleGroupData> GroupData { get; set; }
    }
}
