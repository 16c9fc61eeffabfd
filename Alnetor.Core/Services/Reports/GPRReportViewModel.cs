/*
 * View model that loads a group performance report for display. Init creates the analytics
 * service, records whether the group has datasets, and fills the report rows from
 * IGroupPerformanceReportService.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Analytics;

namespace Alnetor.Core.Services.Reports
{
    public class GprReportViewModel : MvxViewModel
    {
        private List<ReportRow> _reportRows;
        /// <summary>
        /// The setter raises a change notification, so bound views refresh when the list is
        /// replaced.
        /// </summary>
        public List<ReportRow> ReportRows
        {
            get
            {
                return this._reportRows;
            }
            set
            {
                this._reportRows = value;
                this.RaisePropertyChanged(() => this.ReportRows);
            }
        }

        public bool HasDataset { get; set; }

        public AnalyticsService AnalyticsService { get; private set; }

        /// <summary>
        /// IdOnServer selects the report to load, and GroupNo is used only for the dataset check.
        /// </summary>
        public void Init(int IdOnServer, int GroupNo)
        {
            this.AnalyticsService = new AnalyticsService();
            this.HasDataset = Mvx.Resolve<ISavingsGroupService>().HasDatasets(GroupNo);

            AsyncHelper.RunSync(() => this.GetGroupPermanceReport(IdOnServer));
        }

        private async Task GetGroupPermanceReport(int groupIdOnServer)
        {
            // This writes the backing field directly, so the assignment raises no change
            // notification.
            this._reportRows = await Mvx.Resolve<IGroupPerformanceReportService>().GetReport(groupIdOnServer);
        }
    }
}
