/*
 * Returns the performance report rows for a group id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Reports
{
    public interface IGroupPerformanceReportService
    {
        Task<List<ReportRow>> GetReport(int groupId);
    }
}
