/*
 * Drives onboarding through DeviceSession as a user would: the language at first launch and from
 * the dashboard, the information system list, online and offline login, and trainer profiles. Each
 * test builds a fresh session, runs command lists and checks the printed screens, the test
 * thread's UI culture, the app's database, or the trainer id the app left in the session provider.
 */
using System;
using System.Globalization;
using System.Linq;
using Alnetor.Core.Services.OnBoarding.Users;
using MvvmCross.Platform;
using Xunit;

namespace Alnetor.Tests.Jobs
{
    /// <summary>Language, information systems, login, trainer profiles.</summary>
    public class OnboardingJobsTests
    {
        /// <summary>
        /// Read after a Run from the same container the app used, so it gives the trainer of the
        /// profile the app logged in with.
        /// </summary>
        private static int SessionTrainer => Mvx.Resolve<ISessionProvider>().UserSession.TrainerId;

        [Fact]
        public void FirstLaunchAsksTheLanguage_ThenLoginInIt_LaterStartsGoStraightToLogin()
        {
            using var device = new DeviceSession();
            // No preferences file exists yet, so the app opens on the language screen, where
            // French is checked and confirmed.
            device.Run("check radFr", "tap btnConfirm");
            Assert.Contains("== LoginView", device.Last);
            Assert.Equal("fr-FR", CultureInfo.CurrentUICulture.Name);

            // With no commands the app only starts and quits; the stored language skips the
            // language screen and keeps French.
            device.Run();
            Assert.DoesNotContain("radFr", device.Last);
            Assert.Contains("misBtnLogin", device.Last);
            Assert.Equal("fr-FR", CultureInfo.CurrentUICulture.Name);
        }

        [Fact]
        public void LanguageChangedFromTheDashboard()
        {
            using var device = new DeviceSession();
            // On this first launch Login begins with the language confirmation, and Swahili is
            // then chosen from the dashboard's language screen.
            device.Run(device.Login("ann").Concat(new[] { "tap dashboardLanguage", "tap txtViewLang", "check radSw", "tap btnConfirm" }).ToArray());
            Assert.Contains("txtViewLang TextView \"Swahili\"", device.Last);

            device.Run();
            Assert.Equal("sw-KE", CultureInfo.CurrentUICulture.Name);
        }

        [Fact]
        public void InformationSystemsRefreshedAndOnePicked()
        {
            using var device = new DeviceSession();
            device.Run("tap btnConfirm", "tap refreshMisButton", "item misListView 1");
            // Screens[^2] is the screen before the last: its lblValue still reads East, while the
            // last screen's popup names West, the entry at index 1.
            Assert.Contains("lblValue TextView \"Savings Network East\"", device.Screens[^2]);
            Assert.Contains("MisPopUpDialog TextView \"Savings Network West\"", device.Last);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage_OnlineLogin_ThenOfflineLogin()
        {
            using var device = new DeviceSession();
            device.Run(device.Login("ann", password: "wrong"));
            Assert.Contains("\"Invalid username, password or information system.\"", device.Last);

            device.Run(device.Login("ann"));
            Assert.Contains("== DashboardView", device.Last);
            // the user's creation date the server sends is kept
            Assert.Equal(new DateTime(2019, 1, 10, 8, 0, 0).Ticks.ToString(), device.Query("SELECT ServerCreatedDate FROM User"));

            // With the network off, the refresh brings a no-internet dialog that OK dismisses, and
            // the login still reaches the dashboard using what the earlier online login stored.
            var offline = device.Run("network off", "tap refreshMisButton", "item misListView 0", "tap OK",
                "type misLoginUsername ann", "type misLoginPassword ann-pass", "tap misBtnLogin");
            Assert.Contains("No internet connection", offline);
            Assert.Contains("== DashboardView", device.Last);
            Assert.Equal(101, SessionTrainer);
        }

        [Fact]
        public void ProfilePickedAtLogin_UserWithoutProfileSeesTheMessageAndLogsOut()
        {
            using var device = new DeviceSession();
            // the user leaves the app on the profile's confirmation and comes back to it
            var login = device.Login("ben", search: "super").ToList();
            // For ben the last command is "tap btnConfirm", so "leave" comes just before the
            // profile is confirmed.
            login.Insert(login.Count - 1, "leave");
            device.Run(login.ToArray());
            // Four screens from the end "super" is typed and the plain Ben Otieno profile is
            // filtered out; after coming back, the confirmation names the supervisor profile,
            // trainer 103.
            Assert.Contains("search_query_edit_text EditText \"super\"", device.Screens[^4]);
            Assert.DoesNotContain("\"Ben Otieno\"", device.Screens[^4]);
            Assert.Contains("\"Ben Otieno (Supervisor)\"", device.Screens[^2]);
            Assert.Contains("== DashboardView", device.Last);
            Assert.Equal(103, SessionTrainer);

            // Login adds no profile steps for cara; the no-profile message shows, and logging out
            // returns to the login screen.
            device.Run(device.Login("cara").Append("tap btnLogOut").ToArray());
            Assert.Contains("\"No trainer profile is linked to this account. Please contact your supervisor.\"", device.Screens[^2]);
            Assert.Contains("misBtnLogin", device.Last);
        }

        [Fact]
        public void ProfileSwitchedFromTheDashboard()
        {
            using var device = new DeviceSession();
            // the profiles to switch to come with a sync
            device.Run(device.Login("ben", trainer: 1).Concat(new[] { "tap dashboardSync", "tap dashboardSwitchTrainer",
                "type search_query_edit_text xyz", "type search_query_edit_text otieno", "item search_result_listview 0", "tap btnConfirm" }).ToArray());
            Assert.Contains(device.Screens, s => s.Contains("\"xyz\"") && s.Contains("empty_text_view TextView \"No results found.\""));
            Assert.Contains("tvSelectedTrainerName TextView \"Ben Otieno\"", device.Screens[^2]);
            Assert.Equal(102, SessionTrainer);
        }
    }
}
