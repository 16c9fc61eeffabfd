/*
 * Upload shape of one data set within a cycle, tied to a period and a collection date. It carries
 * attendance and membership counts, decimal money totals such as savings, loans, cash and
 * balances, status codes and string timestamps. Three lists of field values hang off it.
 */
using System.Collections.Generic;

namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    public class DataSetUploadDto
    {
        public int Id { get; set; }
        /// <summary>
        /// Identifies the parent cycle, whose CycleUploadDto lists this data set in GroupData.
        /// </summary>
        public int CycleId { get; set; }
        public int PeriodId { get; set; }
        public string CollectionDate { get; set; }
        public decimal SavingsLinkage { get; set; }
        public decimal CreditLinkage { get; set; }
        public int RegisteredMembers { get; set; }
        public int RegisteredWomen { get; set; }
        public int AttendingMembers { get; set; }
        public int CycleDropouts { get; set; }
        public bool IsShareOut { get; set; }
        public decimal SavingsAmount { get; set; }
        public decimal LoansAmount { get; set; }
        public int LoansCount { get; set; }
        public decimal WriteOffs { get; set; }
        public decimal Cash { get; set; }
        public int SystemStatus { get; set; }
        public decimal BankBalance { get; set; }
        public bool IsDeleted { get; set; }
        public string LastMasterRevisionUTCDatetime { get; set; }
        public string ServerCreatedDate { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        public string ModifiedBy { get; set; }

        public decimal SocialFundBalance { get; set; }
        public decimal ExternalDebts { get; set; }
        public decimal Dividend { get; set; }
        public decimal PropertyNow { get; set; }

        /// <summary>
        /// Entries in these three lists carry a GroupDataId that ties each value to a data set.
        /// </summary>
        public List<UdfData> UdfData { get; set; }
        public List<NdfData> NdfData { get; set; }
        public List<SdfData> SdfData { get; set; }
    }
}
