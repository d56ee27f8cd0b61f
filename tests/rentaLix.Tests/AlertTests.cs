// Jobs 26-35: the alert list (paging, refresh, cube filter, deletes) and the alert's detail
// (photo, map, route, countdown, tags, share, notify agent, change configuration).
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace rentaLix.Tests
{
    /// <summary>
    /// Tests sign in as alice (OwnerUserID 1) by default; bob's alerts are those of cubes with
    /// device_idx 201 and up.
    /// </summary>
    public class AlertTests : AppTest
    {
        // Logs in and opens Alerts from the menu: the first page of the list.
        string Alerts(string user = "alice", string password = "alice1")
        {
            Login(user, password);
            return Run("menu", "tap Alerts");
        }

        // The number of the first line after the one holding `row` that holds `what`.
        static string After(string screen, string row, string what)
        {
            var lines = screen.Split('\n');
            int i = Array.FindIndex(lines, l => l.Contains(row));
            // Lines look like "12. checkbox ...", so this returns "12", which "tap 12" then hits.
            // If no later line holds `what`, First throws; if `row` is absent, FindIndex gives -1
            // and the search starts at the top.
            return lines.Skip(i + 1).First(l => l.Contains(what)).Trim().Split('.')[0];
        }

        static string Get(string url)
        {
            using var http = new HttpClient();
            // Any non-success status fails the test; the result is the media type, a space, then
            // the body, so StartsWith("image/") checks the content type, and a missing
            // Content-Type leaves a leading space.
            var answer = http.GetAsync(url).GetAwaiter().GetResult();
            Assert.True(answer.IsSuccessStatusCode, url);
            return answer.Content.Headers.ContentType?.MediaType + " " + answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        // The first address on the screen (up to a space: the photo's address ends in a local time).
        static string Url(string screen) => screen.Substring(screen.IndexOf("http://")).Split(' ', '\n')[0];

        // After a delete the list starts again from the first page: scrolled to its end it holds
        // every alert of alice's cubes that is left, none skipped.
        void ScrollShowsEveryAlertLeft()
        {
            // Counted from the server state: an alert counts when a cube with its device_idx
            // belongs to user 1.
            int left = State.Alerts.Count(a => State.Cubes.Any(c => c.device_idx == a.device_idx && c.OwnerUserID == 1));
            // One scroll must bring exactly that many rows, e.g. after deleting one of alice's 23
            // alerts, rows 1 to 22 and no row 23.
            var screen = Run("scroll");
            Assert.Contains("row " + left + ":", screen);
            Assert.DoesNotContain("row " + (left + 1) + ":", screen);
        }

        [Fact]
        public void ListShowsTwentyNewestFirstThenTheEndOfTheListLoadsTheLastPage()
        {
            var screen = Alerts();
            // Row 1 is the newest alert, a movement on Garden Cube, and row 2 a shock; a page
            // holds 20 rows.
            Assert.Contains("row 1: Garden Cube", screen);
            Assert.Contains("| Movement (PIR) |", screen.Split('\n').First(l => l.Contains("row 1:")));
            Assert.Contains("| Shock |", screen.Split('\n').First(l => l.Contains("row 2:")));
            Assert.Contains("row 20:", screen);
            Assert.DoesNotContain("row 21:", screen);
            // Scrolled to the end of the list: the next page (the last 3 of 23) comes in.
            screen = Run("scroll");
            Assert.Contains("row 23:", screen);
            // The last page is short: scrolling to its end asks for nothing more.
            screen = Run("scroll");
            Assert.DoesNotContain("row 24:", screen);
        }

        [Fact]
        public void PullToRefreshReloadsFromTheServer()
        {
            Alerts();
            // The alert is removed only on the server, so refresh must fetch the list again: the
            // shock moves up to row 1 and the page is still 20 rows.
            State.Alerts.RemoveAll(a => a.alertlog_idx == 1);
            var screen = Run("tap refresh");
            Assert.Contains("| Shock |", screen.Split('\n').First(l => l.Contains("row 1:")));
            Assert.Contains("row 20:", screen);
            Assert.DoesNotContain("row 21:", screen);
        }

        [Fact]
        public void AnEmptyListSaysSo()
        {
            State.Alerts.Clear();
            var screen = Alerts();
            Assert.Contains("No alerts", screen);
            Assert.DoesNotContain("row 1:", screen);
        }

        [Fact]
        public void CubeFilterShowsOnlyThatCubeAndAllShowsEveryCubeAgain()
        {
            Alerts();
            // The cube picker offers All Cube first, then alice's four cubes.
            var screen = Run("tap 1");
            foreach (var cube in new[] { "All Cube", "Garden Cube", "Shed Cube", "Garage Cube", "Barn Cube" })
                Assert.Contains(": " + cube + " (tap)", screen);
            // Shed Cube is device_idx 102; its name moves into the toolbar and the row count must
            // equal that cube's alerts on the server, each naming it.
            screen = Run("tap row 3: Shed Cube");
            Assert.Contains("toolbar [Shed Cube]", screen);
            var rows = screen.Split('\n').Where(l => l.Contains(". row ")).ToList();
            Assert.Equal(State.Alerts.Count(a => a.device_idx == 102), rows.Count);
            Assert.All(rows, r => Assert.Contains("Shed Cube", r));
            // All Cube lifts the filter and brings back the full first page.
            screen = Run("tap 1", "tap row 1: All Cube");
            Assert.Contains("toolbar [All Cube]", screen);
            Assert.Contains("row 1: Garden Cube", screen);
            Assert.Contains("row 20:", screen);
        }

        [Fact]
        public void SwipeDeleteRemovesTheAlertOnTheServerOnlyAfterYes()
        {
            Alerts();
            // No must leave both the row and the server's alert in place.
            var screen = Run("tap Delete", "tap No");
            Assert.Contains("row 1: Garden Cube", screen);
            Assert.Contains(State.Alerts, a => a.alertlog_idx == 1);
            screen = Run("tap Delete");
            Assert.Contains("Are you sure you want to delete", screen);
            // After Yes the server loses alert 1 and the list starts again, so the Shed Cube shock
            // is row 1.
            screen = Run("tap Yes");
            Assert.DoesNotContain(State.Alerts, a => a.alertlog_idx == 1);
            Assert.Contains("row 1: Shed Cube", screen);
            ScrollShowsEveryAlertLeft();
        }

        [Fact]
        public void TickedRowsShowDeleteSelectedWhichRemovesThemAll()
        {
            var screen = Alerts();
            Assert.DoesNotContain("Delete Selected", screen);
            // The checkbox is found as the first one below row 1's line and tapped by its screen
            // number; Delete Selected appears only once a row is ticked.
            screen = Run("tap " + After(screen, "row 1:", "checkbox"));
            Assert.Contains("button [Delete Selected]", screen);
            // With alerts 1 and 2 gone, Garage Cube's alert leads, and with nothing ticked the
            // button disappears.
            screen = Run("tap " + After(screen, "row 2:", "checkbox"), "tap Delete Selected", "tap Yes");
            Assert.DoesNotContain(State.Alerts, a => a.alertlog_idx == 1 || a.alertlog_idx == 2);
            Assert.Contains("row 1: Garage Cube", screen);
            Assert.DoesNotContain("Delete Selected", screen);
            ScrollShowsEveryAlertLeft();
        }

        [Fact]
        public void TappingARowOpensItsDetailButAnAlertWithoutDetailSaysSoAndStays()
        {
            Alerts();
            // Row 6 has no detail to show: the app raises an alert saying so, and OK leaves the
            // list open.
            var screen = Run("tap row 6:");
            Assert.Contains("=== alert: Alert Details ===", screen);
            Assert.Contains("no device alert details", screen);
            screen = Run("tap OK");
            Assert.Contains("=== AlertListPage", screen);
            screen = Run("tap row 2:");
            Assert.Contains("=== AlertDetailPage", screen);
            Assert.Contains("(SN1002) Shed Cube", screen);
            Assert.Contains("Shock", screen);
        }

        [Fact]
        public void DetailShowsCubeReadingsPhotoPinAndWakeCountdown()
        {
            Alerts();
            // Garden Cube's newest alert shows its readings, a photo from RenderImage, a single
            // pin at the alert's position and a countdown against a 300-second window.
            var screen = Run("tap row 1:");
            foreach (var shown in new[] { "(SN1001) Garden Cube", "Movement (PIR)", "4.C", "95%", "88%", "RenderImage?id=alert_1&", "(1 pins, around 51.49, -3.18)",
                "pin My Location at 51.49, -3.18", "Remaining Time", "Secs / 300 sec" })
                Assert.Contains(shown, screen);
            Assert.DoesNotContain("Camera Disabled", screen);
            Assert.DoesNotContain("BLE Tag Link", screen);
            // 62 minutes on, the whole elapsed time has used up the 5-minute window.
            State.Alerts.Single(a => a.alertlog_idx == 1).DeviceDate = DateTime.Now.AddMinutes(-62);
            // Back, refresh and reopen, so that the detail is built from the changed DeviceDate.
            Assert.DoesNotContain("Remaining Time", Run("back", "tap refresh", "tap row 1:"));
        }

        [Fact]
        public void DetailOfATagAlertListsTheSlaveTagsAndAnAlertWithoutPhotoSaysCameraDisabled()
        {
            Alerts();
            // Row 4 is a Bluetooth tag alert: it lists its slave tags, has no photo, so Camera
            // Disabled shows, and has no countdown.
            var screen = Run("tap row 4:");
            Assert.Contains("Bluetooth", screen);
            Assert.Contains("BLE Tag Link", screen);
            Assert.Contains("Key fob", screen);
            Assert.Contains("Toolbox", screen);
            Assert.Contains("Camera Disabled", screen);
            Assert.DoesNotContain("RenderImage", screen);
            Assert.DoesNotContain("Remaining Time", screen);
        }

        [Fact]
        public void PhotoMapAndRouteOpenTheirPagesWithTheServersImageAndPath()
        {
            Alerts();
            // The photo page's address is fetched directly and must answer with an image content
            // type.
            var screen = Run("tap row 2:", "tap ImageUrl");
            Assert.Contains("=== ImagePage", screen);
            Assert.StartsWith("image/", Get(Url(screen)));
            screen = Run("back", "tap Map");
            Assert.Contains("=== MapPage", screen);
            // The map pin sits at the alert's own position, and the route page's address names
            // alert 2, the one opened.
            Assert.Contains("pin My Location at 51.502, -3.182", screen);
            screen = Run("back", "tap Alert Location");
            Assert.Contains("=== AlertMap", screen);
            Assert.Contains("AlertPath?AlertLog_id=2", screen);
        }

        [Fact]
        public void ShareHandsTheTextWithTheOwnersDetailsOrThePhotoToThePhone()
        {
            Alerts();
            // The text share carries "Alert Details" as subject and begins with the owner's name,
            // address and phone number, then the device name and serial.
            var screen = Run("tap row 2:", "tap Escalate Option");
            Assert.Contains("Escalate Alert Details", screen);
            screen = Run("tap Escalate Alert Details");
            Assert.Contains("* shared text: Alert Details | Alice Hughes,1 High Street Cardiff\n07700900001", screen);
            Assert.Contains("Alert Device: Shed Cube/ sn SN1002", screen);
            screen = Run("tap Escalate Option", "tap Alert Image");
            // The photo share names a local file path; FileInfo.Length throws if the file does not
            // exist, and it must not be empty.
            var file = screen.Split('\n').First(l => l.StartsWith("* shared file: Alert Image | ")).Split(" | ")[1].Trim();
            Assert.True(new FileInfo(file).Length > 0);
        }

        [Fact]
        public void SharingAPhotoTheServerNoLongerHasSaysSoAndStopsLoading()
        {
            Alerts();
            Run("tap row 2:", "tap Escalate Option");
            // The photo is dropped on the server after the share menu is open, so fetching it
            // fails; the app must show its AlertPop_Up popup instead of an app error and leave no
            // loading indicator.
            State.Alerts.Single(a => a.alertlog_idx == 2).image_id = false;
            var screen = Run("tap Alert Image");
            Assert.DoesNotContain("app error", screen);
            Assert.DoesNotContain("(loading...)", screen);
            Assert.Contains("=== popup AlertPop_Up", screen);
        }

        [Fact]
        public void NotifyAgentEscalatesOnTheServerAndASecondTimeShowsTheServersRefusal()
        {
            Alerts();
            // After Yes the server records both who the alert was escalated to and when.
            var screen = Run("tap row 2:", "tap send this alert to agent", "tap Yes");
            Assert.Contains("Successfully sent to the agent.", screen);
            var alert = State.Alerts.Single(a => a.alertlog_idx == 2);
            Assert.NotNull(alert.EscalateTo);
            Assert.NotNull(alert.EscalateByTime);
            // An owner keeps the button; the server refuses a second escalation.
            screen = Run("tap OK", "tap send this alert to agent", "tap Yes");
            Assert.Contains("already sent to the agent", screen);
        }

        [Fact]
        public void ALoRaOwnerLosesNotifyOnceSentAndCannotChangeACubesConfiguration()
        {
            Alerts("bob", "bob123");
            // Escalated alerts of bob's cubes, counted before the send.
            int escalated = State.Alerts.Count(a => a.device_idx >= 201 && a.EscalateTo != null);
            var screen = Run("tap row 1:");
            // On bob's cube the notify button shows but the configuration change does not.
            Assert.Contains("send this alert to agent", screen);
            Assert.DoesNotContain("Change Cube configuration", screen);
            // After one send the button is gone and exactly one more of bob's alerts is escalated
            // on the server.
            screen = Run("tap send this alert to agent", "tap Yes", "tap OK");
            Assert.DoesNotContain("send this alert to agent", screen);
            Assert.Equal(escalated + 1, State.Alerts.Count(a => a.device_idx >= 201 && a.EscalateTo != null));
            // Back in a new list, the next alert opened and left keeps its button.
            Assert.Contains("send this alert to agent", Run("menu", "tap Alerts", "tap row 2:"));
            Assert.Contains("send this alert to agent", Run("back", "tap row 2:"));
        }

        [Fact]
        public void ChangingTheCubesConfigurationFromTheDetailSavesIt()
        {
            Alerts();
            // The configuration list offers alice's saved profiles, Night watch among them.
            var screen = Run("tap row 2:", "tap Change Cube configuration");
            Assert.Contains("Night watch", screen);
            screen = Run("tap Night watch", "tap Yes");
            Assert.Contains("syncing up", screen);
            var night = State.ConfigProfiles.Single(p => p.ConfigurationName == "Night watch" && p.OwnerUserID == 1);
            // The cube's settings must equal the profile's, compared as JSON because they are
            // separate objects.
            Assert.Equal(JsonSerializer.Serialize(night.Settings), JsonSerializer.Serialize(State.Cubes.Single(c => c.device_idx == 102).Settings));
        }
    }
}
