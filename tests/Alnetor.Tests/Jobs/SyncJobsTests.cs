/*
 * Runs sync jobs end to end through DeviceSession: uploading a new group and its dataset, errors
 * for records the server refuses, downloading groups, a version check that blocks the sync, and
 * the privacy and about screens. The NewGroup and Dataset command arrays are appended after Login,
 * so a single Run creates a group and fills its dataset. Results are checked in the printed
 * screens and with SQL on the app's database, and Reinstall gives a fresh HOME against the same
 * server to show what the server sends back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Alnetor.Tests.Jobs
{
    /// <summary>Sync up and down, its warnings and errors, the group download, the version check,
    /// the privacy policy and the about box.</summary>
    public class SyncJobsTests
    {
        /// <summary>A new group from the dashboard, saved without a location; then the prompt's button.</summary>
        internal static string[] NewGroup(string name, string then) => new[]
        {
            "tap dashboardNewGroup", "type addGroupEditTextName " + name, "tap addGroupTextViewGroupTrainedBy", "tap tvtrainername 0",
            "tap addGroupTextViewDateOfTraining", "type datePicker1 2020-03-01", "tap btnDone", "type addGroupEditTextNoOfMember 20",
            "tap ToolbarActionMenuPrimaryButton", "tap tv_action", "tap " + then
        };

        /// <summary>The new group's dataset: cycle data, the dataset and one Sdf answer, saved (its old date is a warning, accepted).</summary>
        private static readonly string[] Dataset =
        {
            "type EditText_CycleNumber 1", "tap TextView_StartDate", "type datePicker1 2020-04-01", "tap btnDone",
            "type EditText_MembersCount 20", "type EditText_ReinvestedAmount 0", "type EditText_Property 0", "tap Tab2Title",
            "tap CollectDataDateValue", "type datePicker1 2020-10-01", "tap btnDone", "type MembersNowValue 20", "type RegisteredWomenValue 12",
            "type AttendanceValue 18", "type DropoutsValue 0", "type SavingsThisCycleValue 50000", "type ValueOfLoansOutstandingValue 20000",
            "type NoOfLoansOutstandingValue 5", "type WriteOffValue 0", "type LoanFundInBoxValue 30000", "type BankBalanceValue 1000",
            "type SocialFundBalanceValue 500", "type PropertyNowValue 0", "type ExternalDebtsValue 0", "type DividendsPaidValue 0",
            "tap DialogNo", "tap Tab3Title", "type fieldValue[2] Under the tree", "tap ReturnToIdle", "tap toolbarButton", "tap toolbarButton"
        };

        [Fact]
        public void SyncUploadsTheNewGroupAndDataset_TheyTakeTheServerIds_AndComeBackOnAFreshInstall_OfflineItSaysSo()
        {
            using var device = new DeviceSession();
            // The first sync runs online; the second runs with the network off and its dialog is
            // dismissed, then the network returns and the group is created with "Add dataset".
            device.Run(device.Login("ann").Concat(new[] { "tap dashboardSync", "network off", "tap dashboardSync", "tap OK", "network on" })
                .Concat(NewGroup("Umoja", "Add dataset")).Concat(Dataset).Append("tap dashboardSync").ToArray());
            // The no-internet message must appear on a screen that has no "Syncing, please
            // wait..." text.
            Assert.Contains(device.Screens, s => s.Contains("\"No internet connection. Please connect and try again.\"\n  - Button \"OK\"")
                                                 && !s.Contains("Syncing, please wait..."));
            Assert.Contains("Syncing completed successfully.", device.Last);
            // SQLite returns each comparison and boolean as 0 or 1, so the middle part is six
            // digits: group number positive and group synced, then the same server-id and synced
            // checks for the cycle and the dataset. The joins go through IdOnServer, so a row
            // exists only when the cycle and dataset point at server ids.
            const string Stored = "SELECT g.GroupName||'|'||(g.GroupNo > 0)||g.IsSynced||(c.IdOnServer > 0)||c.IsSynced||(d.IdOnServer > 0)"
                                  + "||d.IsSynced||'|'||d.RegisteredWomen||'|'||s.Value FROM SavingsGroup g JOIN Cycle c ON c.GroupId = g.IdOnServer"
                                  + " JOIN CycleGroupData d ON d.CycleId = c.IdOnServer JOIN StandardDefinedField s ON s.GroupDataId = d.IdOnServer";
            // "111111" means all six checks hold; 12 is the RegisteredWomen value and "Under the
            // tree" is the fieldValue[2] answer typed in Dataset.
            Assert.Equal("Umoja|111111|12|Under the tree", device.Query(Stored));
            Assert.Contains("Village Agents", device.Query("SELECT SerializedValue FROM AppDictionary WHERE DictionaryType = 'TrainerJobTitle'"));

            // After a fresh HOME, login and sync, the group is listed as synced and the same row
            // is stored again from the server.
            device.Reinstall();
            device.Run(device.Login("ann").Concat(new[] { "tap dashboardSync", "tap dashboardGroupList" }).ToArray());
            Assert.Contains("- TextView \"Umoja\"\n      - TextView \"Synced\"", device.Last);
            Assert.Equal("Umoja|111111|12|Under the tree", device.Query(Stored));
        }

        [Fact]
        public void ShowsTheSyncErrorsOfEachRecordTheServerRefused()
        {
            using var device = new DeviceSession();
            // Three groups are queued, two of them named Umoja, after a first sync that runs
            // before they are created.
            device.Run(device.Login("ann").Append("tap dashboardSync").Concat(NewGroup("Umoja", "Not now")).Concat(NewGroup("Umoja", "Not now"))
                .Concat(NewGroup("Tumaini", "Not now")).Concat(new[] { "tap dashboardSync", "tap dashboardSyncWarnings" }).ToArray());
            // of the three queued, the two the server took are counted as uploaded
            Assert.Contains("dashboardSync Button \"2 records uploaded.\"", device.Screens[^2]);
            Assert.Contains("errorsCountView TextView \"1 Error\"", device.Last);
            Assert.Contains("syncLblValueValue TextView \"Umoja\"", device.Last);
            Assert.Contains("syncErrors TextView \"A group named 'Umoja' already exists.\"", device.Last);
            // the sync stopped before the group download, which would have replaced the refused local group
            Assert.Equal("1", device.Query("SELECT count(*) FROM SavingsGroup WHERE GroupNo < 0 AND NOT IsSynced"));
        }

        [Fact]
        public void DownloadsTheGroupsFromTheGroupList_IntoTheOpenList()
        {
            using var device = new DeviceSession();
            device.Run(device.Login("ann").Append("tap dashboardSync").Concat(NewGroup("Umoja", "Not now")).Append("tap dashboardSync").ToArray());

            device.Reinstall();
            // On the fresh install the list starts empty, and "wait 2000" gives the download time
            // to fill the open list.
            device.Run(device.Login("ann").Concat(new[] { "tap dashboardGroupList", "tap download_groups", "wait 2000" }).ToArray());
            Assert.Contains(device.Screens, s => s.Contains("download_groups CheckBox") && s.Contains("No groups to display."));
            Assert.Contains("- TextView \"Umoja\"\n      - TextView \"Synced\"", device.Last);
            Assert.Equal("1", device.Query("SELECT count(*) FROM SavingsGroup WHERE GroupNo > 0 AND IsSynced"));
        }

        [Fact]
        public void VersionFlag3BlocksTheSyncWithTheServersMessage_UpdateOpensTheStorePage()
        {
            // The seed is copied with a default versioning flag of 3 and a message, written to a
            // temp file, and handed to the server as --seed.
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["versioning"]["default"] = new JsonObject { ["flag"] = 3, ["message"] = "Please update the app." };
            var seedPath = Path.GetTempFileName();
            File.WriteAllText(seedPath, seed.ToJsonString());

            using var device = new DeviceSession(seedPath);
            device.Run(device.Login("ann").Concat(new[] { "tap dashboardSync", "tap Update" }).ToArray());
            // The screen before the last shows the message with an Update button; after Update the
            // dialog is gone and the store page opens.
            Assert.Contains("- TextView \"Please update the app.\"\n  - Button \"Update\"", device.Screens[^2]);
            Assert.DoesNotContain("== dialog", device.Last);
            Assert.Contains("view: market://details?id=alnetor.droid", device.Last);
            // No Trainer rows were stored, so the blocked sync saved no trainer data.
            Assert.Equal("0", device.Query("SELECT count(*) FROM Trainer"));
        }

        [Fact]
        public void ShowsThePrivacyPolicy()
        {
            using var device = new DeviceSession();
            device.Run(device.Login("ann").Append("tap dashboardPrivacy").ToArray());
            Assert.Contains("== PrivacyPolicy", device.Last);
            Assert.Contains("tvPrivacy WebView \"<h3>Privacy</h3>", device.Last);
        }

        [Fact]
        public void ShowsTheAboutBoxWithTheAppAndCoreVersions_AndWhenItWasBuilt()
        {
            using var device = new DeviceSession();
            device.Run(device.Login("ann").Append("tap dashboardAbout").ToArray());
            // The "\n" in the expected text is a literal backslash-n, matching how the printed
            // TextView shows its line breaks.
            Assert.Contains("== dialog About\n  - TextView \"App version: " + typeof(Alnetor.Droid.Setup).Assembly.GetName().Version
                            + "\\nCore version: " + typeof(Alnetor.Core.App).Assembly.GetName().Version + "\\nBuild time: ", device.Last);
            // the build time comes from the automatic version, in the app's culture (a fixed version gives 1 January 2000)
            var built = System.Text.RegularExpressions.Regex.Match(device.Last, "Build time: ([^\"]+)\"").Groups[1].Value;
            // DateTime.Parse uses the test thread's current culture, which the app set and which
            // DeviceSession restores only in Dispose.
            Assert.True(DateTime.Parse(built) > new DateTime(2020, 1, 1), built);
        }
    }
}
