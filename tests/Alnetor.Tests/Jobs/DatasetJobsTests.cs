/*
 * Drives the app through DeviceSession with scripts of tap, type and item commands, chained with
 * Concat and run together. The tests then check the printed screens and query the app's SQLite
 * database. The helpers stack: NewGroupsDataset logs ann in, syncs, registers Umoja through
 * SyncJobsTests.NewGroup and fills the cycle data. Dataset fills the dataset tab, and
 * GroupWithDataset saves one dataset and ends on the group's options. Files and server data
 * outlast a Run within a test. FreshInstallsDatasets starts from a new HOME, so only what the sync
 * downloads from the same server is seen.
 */
using System.Linq;
using Xunit;

namespace Alnetor.Tests.Jobs
{
    /// <summary>Add, view and edit, delete a dataset; the group performance report.</summary>
    public class DatasetJobsTests
    {
        /// <summary>The new dataset's cycle data.</summary>
        private static readonly string[] CycleData =
        {
            "type EditText_CycleNumber 1", "tap TextView_StartDate", "type datePicker1 2020-04-01", "tap btnDone",
            "type EditText_MembersCount 20", "type EditText_ReinvestedAmount 0", "type EditText_Property 0"
        };

        /// <summary>Logged in as ann with the reference data synced, a group Umoja registered, on its new dataset's cycle data.</summary>
        private static string[] NewGroupsDataset(DeviceSession device) => device.Login("ann").Append("tap dashboardSync")
            .Concat(SyncJobsTests.NewGroup("Umoja", "Add dataset")).Concat(CycleData).ToArray();

        /// <summary>The dataset tab filled in; more loans than members is a warning.</summary>
        private static string[] Dataset(string date, int loans, int savings) => new[]
        {
            "tap Tab2Title", "tap CollectDataDateValue", "type datePicker1 " + date, "tap btnDone", "type MembersNowValue 20",
            "type RegisteredWomenValue 12", "type AttendanceValue 18", "type DropoutsValue 0", "type SavingsThisCycleValue " + savings,
            "type ValueOfLoansOutstandingValue 20000", "type NoOfLoansOutstandingValue " + loans, "type WriteOffValue 0",
            "type LoanFundInBoxValue 30000", "type BankBalanceValue 1000", "type SocialFundBalanceValue 500", "type PropertyNowValue 0",
            "type ExternalDebtsValue 0", "type DividendsPaidValue 0", "tap DialogNo"
        };

        /// <summary>A group with one saved dataset (its old date is a warning, accepted; Livestock its Sdf group activity), the given
        /// commands on the dashboard, then the group's options.</summary>
        private static string[] GroupWithDataset(DeviceSession device, params string[] onDashboard) => NewGroupsDataset(device)
            .Concat(Dataset("2020-10-01", 5, 50000)).Concat(new[] { "tap Tab3Title", "tap Livestock", "tap toolbarButton", "tap toolbarButton" })
            .Concat(onDashboard).Concat(new[] { "tap dashboardGroupList", "item list 0" }).ToArray();

        /// <summary>On a fresh install of ann, synced, the datasets of her first group.</summary>
        private static string[] FreshInstallsDatasets(DeviceSession device)
        {
            // Reinstall has to come before Login. Login adds the first-launch language confirm
            // only when the preferences file under the current HOME is missing, as it is in the
            // new HOME.
            device.Reinstall();
            return device.Login("ann").Concat(new[] { "tap dashboardSync", "tap dashboardGroupList", "item list 0", "item lvOptions 2" }).ToArray();
        }

        [Fact]
        public void AddsADataset_WithItsDynamicScreens_AnErrorBlocksTheSave_AWarningNeedsAcceptAndSave()
        {
            // Disposing restores the thread cultures the app changed and stops the server.
            using var device = new DeviceSession();
            // Umoja picked through the dashboard's search, where Baraka would be listed first
            device.Run(device.Login("ann").Append("tap dashboardSync").Concat(SyncJobsTests.NewGroup("Umoja", "Not now"))
                .Concat(SyncJobsTests.NewGroup("Baraka", "Not now"))
                .Concat(new[] { "tap dashboardAddDataset", "type addDatasetSearch moj", "item addDatasetGroupList 0", "tap addDatasetConfirm" })
                .Concat(CycleData).Concat(Dataset("2020-10-01", 25, 50000)).Concat(new[]
            {
                "tap Tab3Title", "type fieldValue[0] 1500", "tap Crops", "tap Crafts", "type fieldValue[2] Under the tree",
                "tap fieldValue[3]", "item lvOptions 1", "tap fieldValue[4]", "type datePicker1 2021-01-15", "tap btnDone", "tap Yes",
                "tap ReturnToIdle", "tap Tab1Title", "tap ReturnToIdle", "tap ReturnToIdle", "type fieldValue[1] 150", "tap toolbarButton",
                "type fieldValue[1] 10", "tap toolbarButton", "tap toolbarButton"
            }).ToArray());

            // Typing "moj" must list Umoja and hide Baraka, so the item picked at index 0 is
            // Umoja.
            Assert.Contains(device.Screens, s => s.Contains("addDatasetSearch EditText \"moj\"") && s.Contains("\"Umoja\"") && !s.Contains("Baraka"));
            // Next from the Dataset tab to the Sdf and Udf tabs, all three in view, leaves the tab titles as they are
            Assert.DoesNotContain(device.Screens, s => s.Contains("Tab2Title TextView \"Udf\"") && s.Contains("Tab3Title TextView \"Udf\""));
            // 150 in fieldValue[1] is above the limit of 100, which is an error. The button stays
            // "Save" and the save is refused until 10 is typed.
            Assert.Contains(device.Screens, s => s.Contains("The value cannot be more than 100.") && s.Contains("toolbarButton Button \"Save\""));
            // 25 loans against 20 members is only a warning, so the button turns to "Accept and
            // save" and a further tap saves.
            Assert.Contains(device.Screens, s => s.Contains("Number of loans outstanding is more than the number of members.")
                                                 && s.Contains("toolbarButton Button \"Accept and save\""));
            Assert.Contains("== DashboardView", device.Last);
            Assert.Contains("toast: Dataset of Umoja saved.", device.Last);
            // There is one row with the 25 loans, and IsSynced is 0 because nothing was synced
            // after the save.
            Assert.Equal("1|25|0", device.Query("SELECT count(*)||'|'||max(LoansCount)||'|'||max(IsSynced) FROM CycleGroupData"));
            // Ordering by FieldId keeps the joined string stable; 1500, "Under the tree" and
            // 2021-01-15 appear as typed.
            Assert.Equal("12=10;21=1500;23=8,10;24=Under the tree;25=12;26=2021-01-15;27=13", device.Query(
                "SELECT group_concat(FieldId||'='||Value, ';') FROM (SELECT FieldId, Value FROM StandardDefinedField ORDER BY FieldId)"));
        }

        [Fact]
        public void ListsAGroupsDatasets_AndEditsASyncedOne_WithItsMultipleChoiceAnswer_AlsoOnAFreshInstall()
        {
            using var device = new DeviceSession();
            // The sync before the edit makes this a synced dataset, so the edit is checked for
            // clearing IsSynced. Loans go from 5 to 10.
            device.Run(GroupWithDataset(device, "tap dashboardSync").Concat(new[]
            {
                "item lvOptions 2", "screen", "item dataset_listview 0", "item lvOptions 0", "tap Tab3Title", "tap Tab2Title",
                "type NoOfLoansOutstandingValue 10", "tap Tab3Title", "tap ReturnToIdle", "type fieldValue[2] Strong group", "tap toolbarButton",
                "tap toolbarButton"
            }).ToArray());

            // The list row shows the dataset's date, typed as 2020-10-01, as 01/10/2020.
            Assert.Contains(device.Screens, s => s.Contains("dataset_listview MvxListView\n      - TextView \"3\"\n      - TextView \"01/10/2020\""));
            // The saved Livestock choice comes back checked when the dataset is opened for
            // editing.
            Assert.Contains(device.Screens, s => s.Contains("Edit dataset - Umoja") && s.Contains("- CheckedTextView \"Livestock\" [checked]"));
            Assert.Contains("toast: Changes to the dataset of 01/10/2020 saved.", device.Last);
            // There is still one row, now with 10 loans, and IsSynced is back to 0 after the edit.
            Assert.Equal("1|10|0", device.Query("SELECT count(*)||'|'||max(LoansCount)||'|'||max(IsSynced) FROM CycleGroupData"));
            // FieldId 14 holds the text typed in fieldValue[2] during the edit.
            Assert.Equal("Strong group", device.Query("SELECT Value FROM StandardDefinedField WHERE FieldId = 14"));

            // A second install of the same user sees the dataset only through the sync. The
            // checked Livestock therefore shows the answer came through the upload and download.
            device.Run(FreshInstallsDatasets(device).Concat(new[] { "item dataset_listview 0", "item lvOptions 0", "tap Tab3Title" }).ToArray());
            Assert.Contains("- CheckedTextView \"Livestock\" [checked]", device.Last);
            Assert.Equal("9", device.Query("SELECT Value FROM StandardDefinedField WHERE FieldId = 23"));
        }

        [Fact]
        public void DeletesASyncedDataset_TheSyncUploadsTheDelete()
        {
            using var device = new DeviceSession();
            // After the delete and its message, the screens are left with back. A sync then
            // uploads the delete before the list is opened again.
            device.Run(GroupWithDataset(device, "tap dashboardSync").Concat(new[]
            {
                "item lvOptions 2", "item dataset_listview 0", "item lvOptions 1", "tap Delete dataset", "wait 5500", "back", "back",
                "tap dashboardSync", "tap dashboardGroupList", "item list 0", "item lvOptions 2"
            }).ToArray());

            Assert.Contains(device.Screens, s => s.Contains("Delete the dataset of 01/10/2020?"));
            Assert.Contains(device.Screens, s => s.Contains("The dataset of 01/10/2020 was deleted."));
            Assert.Contains("This group has no datasets.", device.Last);
            // The row stays, flagged IsDeleted 1, and IsSynced 1 shows the sync uploaded the
            // delete.
            Assert.Equal("1|1|1", device.Query("SELECT IsDeleted||'|'||SystemStatus||'|'||IsSynced FROM CycleGroupData"));

            device.Run(FreshInstallsDatasets(device));
            // The fresh install downloads no dataset, so the server holds the delete too.
            Assert.Contains("This group has no datasets.", device.Last);
        }

        [Fact]
        public void TheGroupPerformanceReport_TakesItsFiguresFromTheLatestDataset()
        {
            using var device = new DeviceSession();
            // There is no sync here. lvOptions 1 and the cycle data confirm add a second dataset
            // to the cycle, dated 2020-12-01 with 20 loans and savings of 40000. The list's
            // options then open the report.
            device.Run(GroupWithDataset(device).Concat(new[] { "item lvOptions 1", "tap Button_CycleDataConfirm" })
                .Concat(Dataset("2020-12-01", 20, 40000))
                .Concat(new[] { "tap toolbarButton", "tap toolbarButton", "item list 0", "item lvOptions 3" }).ToArray());

            Assert.Contains("== GprView", device.Last);
            // The figures come from the newer dataset: attendance of 18 from 20 members is 90%, 20
            // loans for 20 members is 100%, and savings are 40,000. Each label must be followed by
            // its value on the next line.
            foreach (var row in new[] { ("Date of data collection", "01/12/2020"), ("Attendance rate", "90%"),
                         ("Members with loans outstanding", "100%"), ("Value of savings this cycle", "40,000"), ("Equals profit/loss", "11,000") })
                Assert.Contains($"tvLabel TextView \"{row.Item1}\"\n      tvValue TextView \"{row.Item2}\"", device.Last);
        }
    }
}
