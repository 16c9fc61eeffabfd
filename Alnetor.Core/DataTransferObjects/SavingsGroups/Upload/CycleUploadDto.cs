/*
 * Upload shape of one cycle of a group: ids, status codes, the member count, property and seed
 * capital at the start of the cycle, and timestamps held as strings rather than DateTime values.
 * The cycle's data sets travel nested inside it in GroupData.
 */
using System.Collections.Generic;

namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    public class CycleUploadDto
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int CycleNumber { get; set; }
        public string DateSavingsStarted { get; set; }
        public int GroupStatus { get; set; }
        public int MonitoredBy { get; set; }
        public int MembersAtStart { get; set; }
        public decimal PropertyAtStart { get; set; }
        public decimal SeedCapitalAtStart { get; set; }
        public bool IsDeleted { get; set; }
        public string LastMasterRevisionUTCDatetime { get; set; }
        public string ServerCreatedDate { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }

        public List<DataSetUploadDto> GroupData { get; set; }
    }
}
