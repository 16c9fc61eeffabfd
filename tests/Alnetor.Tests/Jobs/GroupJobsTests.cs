/*
 * Scripts group tasks through DeviceSession and checks the printed screens and the SavingsGroup
 * table. Start logs ann in and syncs. AddGroup fills the new-group form and appends Save last, so
 * a caller's location commands land before it. NoLocation skips the GPS search after saving. A
 * second Run in the same test keeps the database of the first, so later checks see both.
 */
using System;
using System.Linq;
using Xunit;

namespace Alnetor.Tests.Jobs
{
    /// <summary>List and search groups, register, edit and delete a group.</summary>
    public class GroupJobsTests
    {
        /// <summary>Logged in as ann, with the trainers synced down, on the dashboard.</summary>
        private static string[] Start(DeviceSession device) => device.Login("ann").Append("tap dashboardSync").ToArray();

        /// <summary>A new group from the dashboard up to its Save; the location is left to the given commands.</summary>
        private static string[] AddGroup(string name, params string[] location) => new[]
        {
            "tap dashboardNewGroup", "type addGroupEditTextName " + name, "tap addGroupTextViewGroupTrainedBy", "tap tvtrainername 0",
            "tap addGroupTextViewDateOfTraining", "type datePicker1 2023-05-04", "tap btnDone", "type addGroupEditTextNoOfMember 20"
        }.Concat(location).Append("tap ToolbarActionMenuPrimaryButton").ToArray();

        /// <summary>Saved without a location (the GPS search skipped), then back to the dashboard.</summary>
        private static readonly string[] NoLocation = { "tap tv_action", "tap Not now" };

        [Fact]
        public void ListsTheGroups_AndSearchesThemByNumberAndName()
        {
            using var device = new DeviceSession();
            // Two groups are saved, then the search field gets "2", "bAR" and finally nothing.
            device.Run(Start(device).Concat(AddGroup("Umoja")).Concat(NoLocation).Concat(AddGroup("Baraka")).Concat(NoLocation)
                .Concat(new[] { "tap dashboardGroupList", "type search_group_input_field 2", "type search_group_input_field bAR",
                    "type search_group_input_field" }).ToArray());

            // Each typed search prints one screen. From the first screen with the search field,
            // the screens are: the full list, "2", "bAR" and the cleared search.
            var screens = device.Screens.Skip(device.Screens.FindIndex(s => s.Contains("search_group_input_field"))).ToList();
            Assert.Contains("\"Umoja\"", screens[0]);
            Assert.Contains("\"Baraka\"", screens[0]);
            // "2" finds a group number containing 2 and leaves Baraka out.
            Assert.Contains("\"-2\"", screens[1]);
            Assert.DoesNotContain("Baraka", screens[1]);
            // "bAR" finds "Baraka", so the search ignores case.
            Assert.Contains("\"Baraka\"", screens[2]);
            Assert.DoesNotContain("Umoja", screens[2]);
            // A search with no text lists every group again.
            Assert.Contains("\"Umoja\"", screens[3]);
            Assert.Contains("\"Baraka\"", screens[3]);
        }

        [Fact]
        public void RegistersGroups_WithATypedLocationAndAGpsFix_AndRefusesOneWithoutName()
        {
            using var device = new DeviceSession();
            // The location is complete but the name is empty, so the save is refused.
            device.Run(Start(device).Concat(AddGroup("", "type locationLatitudeEditText 1", "type locationLatitudeFractionEditText 2345",
                "tap locationLatitudeRadioNorth", "type locationLongitudeEditText 36", "type locationLongitudeFractionEditText 8",
                "tap locationLongitudeRadioEast")).ToArray());
            Assert.Contains("addGroupErrorlabel TextView \"Group name is required.", device.Last);
            // Nothing was written for the refused group.
            Assert.Equal("0", device.Query("SELECT count(*) FROM SavingsGroup"));

            // The typed parts join as whole.fraction with the hemisphere as the sign: 1 and 2345
            // North give 1.2345, and 36 and 8 East give 36.8. Baraka takes the GPS fix -0.51234,
            // 35.27 as given.
            device.Run(Start(device).Concat(AddGroup("Umoja", "type locationLatitudeEditText 1", "type locationLatitudeFractionEditText 2345",
                    "tap locationLatitudeRadioNorth", "type locationLongitudeEditText 36", "type locationLongitudeFractionEditText 8",
                    "tap locationLongitudeRadioEast"))
                .Concat(new[] { "wait 5500", "tap Not now" })
                .Concat(AddGroup("Baraka", "tap gpsLocationRadioButton", "tap locationGpsButton", "gps -0.51234 35.27"))
                .Concat(new[] { "wait 5500", "tap Not now" }).ToArray());

            Assert.Contains("== DashboardView", device.Last);
            // IsSynced stays 0 because no sync followed the saves.
            Assert.Equal("Umoja|1.2345|36.8|0", device.Query("SELECT GroupName||'|'||Latitude||'|'||Longitude||'|'||IsSynced FROM SavingsGroup WHERE GroupNo < 0 AND GroupName = 'Umoja'"));
            Assert.Equal("Baraka|-0.51234|35.27|0", device.Query("SELECT GroupName||'|'||Latitude||'|'||Longitude||'|'||IsSynced FROM SavingsGroup WHERE GroupNo < 0 AND GroupName = 'Baraka'"));
        }

        [Fact]
        public void EditsAGroupsNameMembersDateAndLocation()
        {
            using var device = new DeviceSession();
            // The edit sets latitude 0 and 5 South, giving -0.5, and longitude 37 and 25 East,
            // giving 37.25.
            device.Run(Start(device).Concat(AddGroup("Umoja")).Concat(NoLocation).Concat(new[]
            {
                "tap dashboardGroupList", "item list 0", "item lvOptions 0", "type addGroupEditTextName Umoja Women",
                "type addGroupEditTextNoOfMember 30", "tap addGroupTextViewDateOfTraining", "type datePicker1 2023-06-15", "tap btnDone",
                "type locationLatitudeEditText 0", "type locationLatitudeFractionEditText 5", "tap locationLatitudeRadioSouth",
                "type locationLongitudeEditText 37", "type locationLongitudeFractionEditText 25", "tap locationLongitudeRadioEast",
                "tap ToolbarActionMenuPrimaryButton", "wait 5500",
                // a latitude of only a minus sign, and no fraction, gives no location: the saved one stays
                "item list 0", "item lvOptions 0", "type locationLatitudeEditText -", "type locationLatitudeFractionEditText",
                "tap ToolbarActionMenuPrimaryButton", "wait 5500"
            }).ToArray());

            Assert.Contains("== SavingsGroupListingView", device.Last);
            Assert.Contains("\"Umoja Women\"", device.Last);
            // DateFirstTrained is stored as ticks, so the expected value is built from the same
            // date.
            Assert.Equal($"Umoja Women|30|{new DateTime(2023, 6, 15).Ticks}|-0.5|37.25|0",
                device.Query("SELECT GroupName||'|'||MembersAtFormation||'|'||DateFirstTrained||'|'||Latitude||'|'||Longitude||'|'||IsSynced FROM SavingsGroup"));
        }

        [Fact]
        public void DeletesAnUnsyncedGroup_ASyncedOneOffersNoDelete()
        {
            using var device = new DeviceSession();
            // Item 0 of the list is Baraka, as the toast shows, and lvOptions 4 with Delete
            // removes it.
            device.Run(Start(device).Concat(AddGroup("Umoja")).Concat(NoLocation).Concat(AddGroup("Baraka")).Concat(NoLocation)
                .Concat(new[] { "tap dashboardGroupList", "item list 0", "item lvOptions 4", "tap Delete" }).ToArray());

            Assert.Contains("toast: Group Baraka deleted.", device.Last);
            // Removing the toast text leaves only the list, which must no longer show Baraka.
            Assert.DoesNotContain("Baraka", device.Last.Replace("toast: Group Baraka deleted.", ""));
            // The row is kept and flagged as deleted.
            Assert.Equal("1", device.Query("SELECT IsDeleted FROM SavingsGroup WHERE GroupName = 'Baraka'"));

            // Start syncs again, which uploads Umoja. The synced group is then listed as "Umoja -
            // 1001", and its options offer no delete.
            device.Run(Start(device).Concat(new[] { "tap dashboardGroupList", "item list 0" }).ToArray());
            Assert.Contains("\"Umoja - 1001\"", device.Last);
            Assert.DoesNotContain("Delete group", device.Last);
        }
    }
}
