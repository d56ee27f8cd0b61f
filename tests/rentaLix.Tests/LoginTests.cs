// Jobs 1, 2 and 4 (GAPS.md part A): log in, remember me / show password, restart with a saved token.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace rentaLix.Tests
{
    /// <summary>
    /// Drives login and start-up through the login page, with Restart closing and reopening the app
    /// on the same data folder, so saved preferences and the token carry over. To reach each
    /// start-up branch, tests change the server's State between steps: clearing its sessions,
    /// logging this phone out through the HTTP API, or raising the latest version.
    /// </summary>
    public class LoginTests : AppTest
    {
        // Another phone of the user logs this one out (its Help > Active device), through the server's API.
        void LogOutFromAnotherPhone(string user, string password, int phone)
        {
            // Talks to the same in-process server over HTTP as a second client, outside the app.
            using var http = new HttpClient { BaseAddress = new Uri(StandInServer.AddressOf(Server)) };
            var login = http.PostAsync("api/common/CheckLogin", new StringContent($"{{\"Username\":\"{user}\",\"Password\":\"{password}\"}}", Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
            // CheckLogin returns the bearer token under Data.access_token, which then authorises
            // the logout call.
            string token = (string)JsonNode.Parse(login.Content.ReadAsStringAsync().GetAwaiter().GetResult())["Data"]["access_token"];
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Logging out the session whose DeviceToken_idx is phone must answer with ErrorCode 0.
            Assert.Contains("\"ErrorCode\":0", http.GetStringAsync("api/common/LogOutActiveDevice?DeviceToken_idx=" + phone).GetAwaiter().GetResult());
        }

        [Fact]
        public void CubeOwnerAndLoraOwnerSeeTheirOwnTilesAndMenu()
        {
            var home = Login("alice", "alice1");
            Assert.Contains("=== HomePage", home);
            // alice gets the Cubes tile and menu entry but no Lora Tag; bob, logged in after
            // Logout, gets the reverse.
            Assert.Contains("row 1: <icon f175> | Cubes", home);
            Assert.DoesNotContain("Lora Tag", home);
            var menu = Run("menu");
            Assert.Contains("Alice Hughes", menu);
            Assert.Contains("Cubes (tap)", menu);
            Assert.DoesNotContain("LORA Tag", menu);

            Run("tap Logout");
            home = Run("type Username bob", "type Password bob123", "tap Login");
            Assert.Contains("row 2: <icon f175> | Lora Tag", home);
            Assert.DoesNotContain("Cubes", home);
            menu = Run("menu");
            Assert.Contains("Bob Price", menu);
            Assert.Contains("LORA Tag (tap)", menu);
            Assert.DoesNotContain("Cubes", menu);
            Assert.Contains("=== TagListt", Run("tap LORA Tag"));
        }

        [Fact]
        public void EmptyFieldsAndWrongPasswordShowTheirMessagesAndStayOnLoginPage()
        {
            Start();
            var screen = Run("tap Login");
            Assert.Contains("Username and Password should", screen);
            // back closes the message; with only the username filled in, the same message shows
            // again.
            screen = Run("back", "type Username alice", "tap Login");
            Assert.Contains("Username and Password should", screen);
            // With both fields filled but a wrong password, the server refuses, and no session is
            // recorded for this phone.
            screen = Run("back", "type Password wrong", "tap Login");
            Assert.Contains("Failed", screen);
            Assert.Contains("The user name or password is wrong.", screen);
            Assert.Contains("=== LoginPage", Run("back"));
            Assert.DoesNotContain(State.Sessions, s => s.SerialNo == "SP1-000001");
        }

        [Fact]
        public void RememberMeKeepsCredentialsForNextStartAndEyeShowsPassword()
        {
            Start();
            var screen = Run("type Username alice", "type Password alice1");
            Assert.Contains("entry **** (Password)", screen);
            // Action 5 is the eye: each tap switches the password between masked and plain.
            Assert.Contains("entry \"alice1\" (Password)", Run("tap 5"));
            Assert.Contains("entry **** (Password)", Run("tap 5"));
            Run("tap Login", "tap Logout");

            // After logging out, a restart shows the username and a masked password kept, with
            // Remember me ticked, and Login goes straight on.
            screen = Restart();
            Assert.Contains("entry \"alice\" (Username)", screen);
            Assert.Contains("entry **** (Password)", screen);
            Assert.Contains("checkbox [x]", screen);
            Assert.Contains("=== HomePage", Run("tap Login"));

            // Action 6 unticks Remember me, so the next start shows empty fields and an unticked
            // box.
            Run("tap Logout", "tap 6", "tap Login", "tap Logout");
            screen = Restart();
            Assert.Contains("entry \"\" (Username)", screen);
            Assert.Contains("entry \"\" (Password)", screen);
            Assert.Contains("checkbox [ ]", screen);
        }

        [Fact]
        public void LoginKeepsThePasswordOutOfThePreferences()
        {
            Login("alice", "alice1");
            // preferences.json sits in the parent of the app data directory, and the password
            // typed at login must not appear in it.
            var folder = Path.GetDirectoryName(Xamarin.Essentials.FileSystem.AppDataDirectory);
            Assert.DoesNotContain("alice1", File.ReadAllText(Path.Combine(folder, "preferences.json")));
        }

        [Fact]
        public void SavedTokenThatCannotBeCheckedGoesBackToLoginPage()
        {
            Login("alice", "alice1");
            // With the sessions list gone, the saved token cannot be checked, and the restart
            // falls back to the login page.
            State.Sessions = null;
            Assert.Contains("=== LoginPage", Restart());
        }

        [Fact]
        public void SavedTokenLoggedOutFromElsewhereGoesBackToLoginPage()
        {
            Login("alice", "alice1");
            // This session's DeviceToken_idx identifies the phone to be logged out from the other
            // client.
            int phone = State.Sessions.Single(s => s.SerialNo == "SP1-000001").DeviceToken_idx;
            LogOutFromAnotherPhone("alice", "alice1", phone);
            var screen = Restart();
            Assert.Contains("=== LoginPage", screen);
            Assert.DoesNotContain("HomePage", screen);
        }

        [Fact]
        public void OfflineStartWithTokenWaitsForInternetThenGoesOn()
        {
            Login("alice", "alice1");
            // Offline before the restart, a start with a saved token waits on the no-internet page
            // until online.
            Run("offline");
            Assert.Contains("=== InternetConnectivity", Restart());
            Assert.Contains("=== HomePage", Run("online"));
        }

        [Fact]
        public void UpdateAvailableAsksFirstUpdateOpensStoreLaterGoesOn()
        {
            Login("alice", "alice1");
            // A latest version of 2.0 on the server makes the restart offer an update before going
            // on.
            State.AppVersion.LatestVersion = "2.0";
            var screen = Restart();
            Assert.Contains("=== OneTimeLoginPage", screen);
            Assert.Contains("New Update", screen);
            Assert.Contains("button [Later]", screen);
            // Update Now opens the store page but leaves the prompt up; Later goes on to Home.
            screen = Run("tap Update Now");
            Assert.Contains("* opened https://play.google.com/store/apps/details?id=com.dornetor.uwatchapp", screen);
            Assert.Contains("=== OneTimeLoginPage", screen);
            Assert.Contains("=== HomePage", Run("tap Later"));
        }
    }
}
