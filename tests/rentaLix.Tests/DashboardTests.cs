// Jobs 12-15 (GAPS.md part A): the flyout menu, the home tiles, the server's notice popup, the initial
// cube configuration; and the phone losing its internet connection.
using System.Text.Json;
using Xunit;

namespace rentaLix.Tests
{
    /// <summary>
    /// Logs in as alice or erin and checks the flyout menu, the home tiles, the server's notice
    /// popup, the initial configuration choice and the connectivity page, both on screen and in the
    /// server's State. Several tests change State between taps (marking a mail read, enabling the
    /// popup, removing a default configuration) to show that the app reads the server afresh.
    /// </summary>
    public class DashboardTests : AppTest
    {
        /// <summary>
        /// Counts the user's unread mails in box 0 on the server, the number the menu's Message
        /// entry must show.
        /// </summary>
        int Unread(int user) => State.Mails.Count(m => m.OwnerID == user && m.Box == 0 && !m.IsRead);

        [Fact]
        public void MenuEntriesOpenTheirPagesAndMessageShowsUnreadCount()
        {
            Login("alice", "alice1");
            Assert.Contains($"Message | {Unread(1)} (tap)", Run("menu"));
            // Each entry is opened from a freshly shown menu, and the menu must be gone once its
            // page shows.
            foreach (var (entry, page) in new[] { ("Cubes", "CubesListPage"), ("Alerts", "AlertListPage"), ("Message", "MessagePage"),
                ("Help and Support", "HelpPage"), ("My Account", "MyAccount"), ("Home", "HomePage") })
            {
                var screen = Run("menu", "tap " + entry);
                Assert.Contains("=== " + page, screen);
                Assert.DoesNotContain("=== menu", screen);
            }
            // Marking one mail read on the server lowers Unread(1) by one, and the menu, when
            // reopened, must show the new count.
            State.Mails.First(m => m.OwnerID == 1 && m.Box == 0 && !m.IsRead).IsRead = true;
            Assert.Contains($"Message | {Unread(1)} (tap)", Run("menu"));
        }

        [Fact]
        public void MenuLogoutEndsTheSessionAndNextStartOpensLoginPage()
        {
            Login("alice", "alice1");
            // SP1-000001 is the serial the server recorded for this phone's login; Single fails if
            // the login made no session or more than one.
            var session = State.Sessions.Single(s => s.SerialNo == "SP1-000001");
            Assert.True(session.Active);
            Assert.Contains("=== LoginPage", Run("menu", "tap Logout"));
            Assert.False(session.Active);
            // With the session ended, a restart on the same data folder opens the login page
            // rather than home.
            Assert.Contains("=== LoginPage", Restart());
        }

        [Fact]
        public void HomeTilesOpenTheirPagesAndLogoutTileLogsOut()
        {
            Login("alice", "alice1");
            Assert.Contains("=== CubesListPage", Run("tap Cubes"));
            Assert.Contains("=== AlertListPage", Run("menu", "tap Home", "tap Alerts"));
            Assert.Contains("=== HelpPage", Run("menu", "tap Home", "tap Help"));
            Assert.Contains("=== LoginPage", Run("menu", "tap Home", "tap Logout"));
            Assert.False(State.Sessions.Single(s => s.SerialNo == "SP1-000001").Active);
            Assert.Contains("=== LoginPage", Restart());
        }

        [Fact]
        public void NoticePopupShowsOnlyWhenServerHasOne()
        {
            Assert.DoesNotContain("InformationPopUp", Login("alice", "alice1"));
            // Enabling the server's notice after login makes it show the next time Home is opened
            // from the menu.
            State.Popup.Enabled = true;
            var screen = Run("menu", "tap Home");
            Assert.Contains("=== popup InformationPopUp", screen);
            // The popup's address carries user id 1 and a device token parameter.
            Assert.Contains("dornetor/Home/userpopup?Userid=1&AppName=1&DeviceToken=", screen);
            Assert.Contains("=== HomePage \"Home\" ===", Run("tap OK"));
        }

        [Fact]
        public void UserWithoutDefaultConfigurationPicksOneAndServerSavesIt()
        {
            // erin has no default configuration set, so her login stops at the initial
            // configuration prompt.
            var screen = Login("erin", "erin12");
            Assert.Contains("=== popup ConfirmAsync", screen);
            Assert.Contains("Initial Cube Configuration", screen);
            screen = Run("tap Low power", "tap Confirm");
            Assert.Contains("Initial Configuration saved successfully.", screen);
            var erin = State.Users.Single(u => u.UserName == "erin");
            Assert.True(erin.IsDefaultConfigSet);
            var chosen = JsonSerializer.Serialize(State.DefaultConfigs.Single(d => d.Text == "Low power").Settings);
            // Every cube erin owns must now hold the chosen configuration's settings, compared as
            // serialized JSON.
            Assert.All(State.Cubes.Where(c => c.OwnerUserID == erin.User_Idx), c => Assert.Equal(chosen, JsonSerializer.Serialize(c.Settings)));
        }

        [Fact]
        public void InitialConfigurationTheServerRefusesIsReportedAsFailed()
        {
            Login("erin", "erin12");
            // Removing the option after the prompt is already showing makes the server refuse a
            // choice the app still offers.
            State.DefaultConfigs.RemoveAll(d => d.Text == "Low power");
            var screen = Run("tap Low power", "tap Confirm");
            Assert.Contains("There is no such default configuration.", screen);
            Assert.DoesNotContain("saved successfully", screen);
            Assert.False(State.Users.Single(u => u.UserName == "erin").IsDefaultConfigSet);
        }

        [Fact]
        public void OfflineShowsInternetConnectivityAndOnlineRemovesIt()
        {
            Login("alice", "alice1");
            var screen = Run("offline");
            Assert.Contains("=== InternetConnectivity", screen);
            Assert.Contains("No Internet Connection", screen);
            // A second offline keeps the page up; online then removes it and shows Home again.
            screen = Run("offline", "online");
            Assert.Contains("=== HomePage", screen);
            Assert.DoesNotContain("InternetConnectivity", screen);
            // A change with internet while another page is modal (the QR scanner) leaves it up.
            Assert.Contains("=== ZXingScannerPage", Run("tap Cubes", "tap 6", "tap Scan", "online"));
        }
    }
}
