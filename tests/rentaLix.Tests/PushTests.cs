using Xunit;

namespace rentaLix.Tests
{
    // Job #51 and the Android head (GAPS part C i): Firebase messages and tokens reach the Droid
    // services, notifications open the app through SplashActivity and MainActivity.
    public class PushTests : AppTest, IDisposable
    {
        // NotificationClass is static: a push of one test must not steer another's login.
        public new void Dispose()
        {
            NotificationClass.Id = null;
            base.Dispose();
        }

        [Fact]
        public void DataMessagePostsOnChannelChosenBySoundAndNothingWithoutSound()
        {
            Start();
            var screen = Run("push title=Moved body=\"Garden Cube moved\" Sound=1");
            Assert.Matches(@"\* notification \d+: Moved: Garden Cube moved  \(open \d+\)  \[channel location_notification ""rentaLix notifications"", sound android\.resource://com\.rentalix\.droid/raw/2131165627\]", screen);

            screen = Run("push title=Mail body=\"New message\" Sound=4");
            Assert.Matches(@"\* notification \d+: Mail: New message  \(open \d+\)  \[channel sms_notification ""rentaLix notifications""\]", screen);

            screen = Run("push title=Quiet body=nothing");
            Assert.DoesNotContain("* notification", screen);
        }

        [Fact]
        public void NewTokenIsSavedAndSentWithNextLogin()
        {
            Start();
            Run("token fcm-new-1");
            Assert.Contains("HomePage", Run("type Username bob", "type Password bob123", "tap Login"));
            var session = State.Sessions.Single(x => x.UserID == 2 && x.DeviceToken == "fcm-new-1");
            Assert.True(session.Active);

            // The refreshed token is kept on the phone: the silent login after a restart sends it too.
            State.Sessions.Remove(session);
            Assert.Contains("HomePage", Restart());
            Assert.Contains(State.Sessions, x => x.UserID == 2 && x.DeviceToken == "fcm-new-1");
        }

        [Fact]
        public void OpeningNotificationStartsSplashThenMainActivityAndLoginOpensTheAlert()
        {
            Login("alice", "alice1");
            var screen = Run("push title=Moved body=\"Garden Cube moved\" Sound=1");
            string n = System.Text.RegularExpressions.Regex.Match(screen, @"\(open (\d+)\)").Groups[1].Value;
            screen = Run("open " + n);
            Assert.Contains("=== AlertDetailPage", screen);
            Assert.Contains("(SN1001) Garden Cube", screen);
            Assert.Contains("Movement (PIR)", screen);
            // The notification was read: a later login opens Home.
            Assert.Contains("=== HomePage", Run("menu", "tap Logout", "type Username bob", "type Password bob123", "tap Login"));
        }
    }
}
