/*
 * Holds one member's figures in one CycleGroupData row, linked by GroupDataId and MemberId: loan
 * and attendance flags, plus share value, social fund and withdrawal amounts.
 */
using System.Collections.Generic;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(CycleGroupData), "GroupDataId")]
    public class MemberData : DbModelsBase
    {
        public int GroupDataId { get; set; }
        public int MemberId { get; set; }
        public bool IsLoanActive { get; set; }
        public bool WasPresentedAtMeeting { get; set; }
        public decimal TotalSharePurchaseValue { get; set; }
        public decimal SocialFundContribution { get; set; }
        public decimal SavingWithdraw { get; set; }
        /// <summary>
        /// Ignore means SQLite does not store this list on the row. MemberDataField rows point back
        /// through MemberDataId.
        /// </summary>
        [Ignore]
        public List<MemberDataField> MdfData { get; set; }
    }
}
