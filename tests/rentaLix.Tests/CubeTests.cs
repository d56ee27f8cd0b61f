// Jobs 16-22 (cubes list, current configuration, profile change, BLE tag links, QR scan,
// deactivation, Bluetooth page) as alice (role 6) drives them. On the cubes screen Garden Cube's
// actions are 4 (current configuration), 5 Configuration, 6 Link Tag, 7 Switch off; Garage Cube's
// Link Tag and Switch off are 16 and 17, Barn Cube's Link Tag is 21.
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace rentaLix.Tests
{
    /// <summary>
    /// Logs in as alice, opens the cubes screen and checks each cube action two ways: against the
    /// screen text and against the server's in-memory records read through State. Cube and Tag look
    /// records up with Single, so a missing or duplicated id fails the test instead of yielding
    /// null. Icons turns a Settings object into the same "name+" or "name-" sequence that
    /// ConfigurationIcons reads from the popup, so expected and shown configuration compare as
    /// plain strings. The class re-implements IDisposable explicitly, so the disposal call reaches
    /// its own Dispose, which turns the phone's radio back on and only then runs the base Dispose
    /// that stops the server.
    /// </summary>
    public class CubeTests : AppTest, IDisposable
    {
        /// <summary>
        /// Every test starts here: a fresh login as alice, then a tap on the Cubes tile, returning
        /// that screen's text.
        /// </summary>
        string Cubes()
        {
            Login("alice", "alice1");
            return Run("tap Cubes");
        }

        /// <summary>
        /// Single throws when no cube, or more than one, has this device_idx, so a test that checks
        /// state after an action fails loudly on a wrong id.
        /// </summary>
        RentalixServer.Cube Cube(int id) => State.Cubes.Single(c => c.device_idx == id);
        /// <summary>
        /// Callers read DeviceID, PendingDeviceID, FriendlyName and OwnerUserID straight from this
        /// server record after the app has acted.
        /// </summary>
        RentalixServer.BleTag Tag(int id) => State.BleTags.Single(t => t.ID == id);

        // The CurrentConfiguration popup's rows as the screen prints them, with their on (f521) or off (f522) icon.
        static string ConfigurationIcons(string screen) =>
            string.Join(" ", Regex.Matches(screen.Substring(0, screen.IndexOf("=== CubesListPage")), @"row \d+: (.+) \| <icon (f52[12])>")
                .Select(m => m.Groups[1].Value + (m.Groups[2].Value == "f521" ? "+" : "-")));

        /// <summary>
        /// Builds the expected text from server settings in the popup's row order, each label
        /// followed by + when on and - when off; a cube with only the camera on gives "Camera+ PIR-
        /// Shock- ...". Labels must match the popup's text character for character, or the string
        /// comparison fails.
        /// </summary>
        static string Icons(RentalixServer.Settings s) =>
            $"Camera{S(s.chkCamera)} PIR{S(s.chkMovementSensonPIR)} Shock{S(s.chkShockSensor)} Temp{S(s.chkTemperatureRange)} GPS{S(s.chkGPS)} Forced Alert{S(s.chkForcedAlert)} " +
            $"LCD{S(s.chkDeviceLCDDisplayMode)} Sounder{S(s.chkSounder)} Switch off{S(s.chkSwitchOffAlerts)} Schedule{S(s.chkActiveTime)} Switch Alert{S(s.chkSwitchOnAlerts)} " +
            $"Batch{S(s.chkBatchAlertUpload)} Blutooth{S(s.chkBluetoothLowEnergy)}";

        static string S(bool on) => on ? "+" : "-";

        [Fact]
        public void CubesListShowsEachCubesCard()
        {
            var screen = Cubes();
            Assert.Contains("=== CubesListPage", screen);
            // The expected card is built from cube 101's server record, with both dates passed
            // through State.Date so they match the text the screen prints.
            Assert.Contains("row 1: Garden Cube | Model : PC100 | SN : SN1001 | IMEI : 356938035643901 | FW : 1.3.5 | Updated : "
                + RentalixServer.State.Date(Cube(101).LastUpdated) + " | Sim Expire Date : " + RentalixServer.State.Date(Cube(101).SimExpireDate), screen);
            Assert.Contains("row 4: Barn Cube", screen);
            Assert.DoesNotContain("Van Cube", screen);
        }

        [Fact]
        public void WithoutCubesTheListSaysSo()
        {
            // State is shared with the in-process server, so the list is changed under a lock on
            // it; removing every cube of owner 1 leaves alice with none before she logs in.
            lock (State)
                State.Cubes.RemoveAll(c => c.OwnerUserID == 1);
            Assert.Contains("No Cube is active", Cubes());
        }

        [Fact]
        public void CurrentConfigurationShowsTheServersSettings()
        {
            Cubes();
            // Action 4 is Garden Cube's current configuration; the expected icons come from cube
            // 101's stored Settings rather than being written out.
            var screen = Run("tap 4");
            Assert.Contains("=== popup CurrentConfiguration", screen);
            Assert.Contains("Latest Configuration at" + RentalixServer.State.Date(Cube(101).cfg_changed), screen);
            Assert.Equal(Icons(Cube(101).Settings), ConfigurationIcons(screen));
        }

        [Fact]
        public void ChangingTheProfileSavesItAndTheCurrentConfigurationShowsIt()
        {
            Cubes();
            var screen = Run("tap 5");
            Assert.Contains("row 1: Day watch", screen);
            Assert.Contains("row 3: Holiday", screen);
            // Picking Holiday first asks for confirmation; only Yes sends the change to the
            // server, and the syncing message follows.
            Assert.Contains("=== popup CubeConfirmPopup", Run("tap Holiday"));
            Assert.Contains("Cube configuration is syncing up", Run("tap Yes"));
            // Profile 3 is the Holiday row; comparing serialized JSON checks that every setting of
            // the cube equals the profile's, without relying on Settings defining equality.
            var holiday = State.ConfigProfiles.Single(p => p.DeviceCustomConfig_Idx == 3).Settings;
            Assert.Equal(JsonSerializer.Serialize(holiday), JsonSerializer.Serialize(Cube(101).Settings));
            screen = Run("tap OK", "tap 4");
            Assert.Equal(Icons(holiday), ConfigurationIcons(screen));
            // Also checks that Holiday's icons differ from profile 1's (Day watch), so the check
            // above shows a real change.
            Assert.NotEqual(Icons(State.ConfigProfiles.Single(p => p.DeviceCustomConfig_Idx == 1).Settings), ConfigurationIcons(screen));
        }

        [Fact]
        public void LinkTagPopupTicksLinkedTagsAndSavesTheTicked()
        {
            Cubes();
            var screen = Run("tap 6");
            // Row 1's checkbox is action 3 and row 2's is action 5; the tick shows Key fob already
            // linked to this cube and Bike tag not.
            Assert.Contains("row 1: Key fob (Key fob) (tap)\n  3.    checkbox [x]", screen);
            Assert.Contains("row 2: Bike tag (Tag) (tap)\n  5.    checkbox [ ]", screen);
            // Ticking Bike tag and tapping Continue links tag 302 to cube 101 on the server.
            Assert.Contains("Tags successfully linked", Run("tap 5", "tap Continue"));
            Assert.Equal(101, Tag(302).DeviceID);
            // Unticking a linked tag unlinks it; the other ticked ones stay.
            screen = Run("tap OK", "tap 6");
            Assert.Contains("row 2: Bike tag (Tag) (tap)\n  5.    checkbox [x]", screen);
            Run("tap 3", "tap Continue");
            // Unticking Key fob sets tag 301's DeviceID to 0, while 302 and 303 stay on cube 101.
            Assert.Equal((0, 101, 101), (Tag(301).DeviceID, Tag(302).DeviceID, Tag(303).DeviceID));
        }

        [Fact]
        public void ServerErrorCodeOneAsksToActivateTagsFirstAndReportsAPendingLink()
        {
            Cubes();
            // Action 16 is Garage Cube's Link Tag; for it the app first asks about BLE Tag Link,
            // and Yes then opens the tag popup.
            var screen = Run("tap 16");
            Assert.Contains("=== popup NewConfirmPopup", screen);
            Assert.Contains("BLE Tag Link", screen);
            screen = Run("tap Yes");
            Assert.Contains("=== popup LinkTagPopup", screen);
            Assert.Contains("Dog collar (Collar)", screen);

            // Closes that popup and opens Barn Cube's Link Tag (action 21); ticking Bike tag there
            // leaves tag 302 unlinked (DeviceID 0) with cube 104 recorded as its PendingDeviceID.
            Run("tap Close", "tap 21");
            screen = Run("tap 5", "tap Continue");
            Assert.Contains("=== popup PendingPopUp", screen);
            Assert.Contains("Please request your supervisor", screen);
            Assert.Equal((0, 104), (Tag(302).DeviceID, Tag(302).PendingDeviceID));
        }

        [Fact]
        public void ScannedTagIsNamedWhenItHasNoNameAndLinked()
        {
            Cubes();
            Assert.Contains("=== ZXingScannerPage", Run("tap 6", "tap Scan"));
            // The scan command feeds the open scanner a code for tag 305, which has no name yet,
            // so the app asks for one before linking.
            var screen = Run("scan AA:BB:CC:00:03:05");
            Assert.Contains("=== popup AddTagNamePopUp", screen);
            // Saving with the name field empty shows the mandatory-field message instead of
            // saving.
            Assert.Contains("Name (max 200 chars) * is mandatory", Run("tap Save"));
            screen = Run("type TagName Kennel", "tap Save");
            Assert.Contains("Tags successfully linked", screen);
            // The typed name is stored, and the tag is given to owner 1 (alice) and linked to cube
            // 101.
            Assert.Equal(("Kennel", 1, 101), (Tag(305).FriendlyName, Tag(305).OwnerUserID, Tag(305).DeviceID));

            // Scanning tag 304 links it at once, without the name popup, and tag 305 keeps its
            // link.
            screen = Run("tap OK", "tap OK", "tap 6", "tap Scan", "scan AA:BB:CC:00:03:04");
            Assert.Contains("Tags successfully linked", screen);
            Assert.DoesNotContain("AddTagNamePopUp", screen);
            Assert.Equal((101, 101), (Tag(304).DeviceID, Tag(305).DeviceID));

            // Cancelling the scanner returns to the cubes list with no popup on top.
            screen = Run("tap OK", "tap 6", "tap Scan", "tap Cancel");
            Assert.StartsWith("=== CubesListPage", screen);
        }

        [Fact]
        public void DeactivatingForHoursCanBeCancelledAndUntilSwitchedOnShowsPermanentlyOff()
        {
            Cubes();
            // Action 7 is Garden Cube's Switch off; 3 hours stores exactly one schedule for cube
            // 101 with IsDevicePermanentOff false.
            var screen = Run("tap 7", "type SwitchOffNumber 3", "tap Save");
            Assert.Contains("Configration save successfully", screen);
            Assert.Equal((3, false), State.Schedules.Where(x => x.DeviceID == 101).Select(x => (x.DeviceHours, x.IsDevicePermanentOff)).Single());
            screen = Run("tap OK", "tap 7");
            // Reopened straight away, the popup shows the full 3 hours still left.
            Assert.Contains("Remaining Time 3 hours 0 minutes", screen);
            // Cancel followed by Yes removes cube 101's schedule from the server.
            Assert.Contains("Switch off configuration cancel", Run("tap Cancel", "tap Yes"));
            Assert.DoesNotContain(State.Schedules, x => x.DeviceID == 101);

            // ManualSwitch saves the cube as off until switched on; afterwards both action 7 and
            // Garage Cube's action 17 report it permanently off.
            screen = Run("tap OK", "tap 7", "tap ManualSwitch", "tap Save");
            Assert.Contains("Configration save successfully", screen);
            Assert.Contains("cube is permanently off", Run("tap OK", "tap 7"));
            Assert.Contains("cube is permanently off", Run("tap OK", "tap 17"));
        }

        [Fact]
        public void UntilSwitchedOnIgnoresLettersLeftInTheHours()
        {
            Cubes();
            // With ManualSwitch on, a non-numeric hours value does not stop the save.
            Assert.Contains("Configration save successfully", Run("tap 7", "type SwitchOffNumber x", "tap ManualSwitch", "tap Save"));
            Assert.True(State.Schedules.Single(x => x.DeviceID == 101).IsDevicePermanentOff);
        }

        // The Bluetooth radio and what is in range belong to the stand-in phone for the whole run,
        // so the empty list is seen before anything is put in range.
        [Fact]
        public void BluetoothPageListsProductDevicesInRangeOrSaysWhy()
        {
            Cubes();
            // Action 2 opens the Bluetooth page, which is preceded by a location settings dialog.
            var screen = Run("tap 2");
            Assert.Contains("* dialog Location settings", screen);
            Assert.Contains("=== BluetoothPage", screen);
            Assert.Contains("No dorneTor Device nearby", screen);

            // Two devices are put in range, but after refresh only the one whose name the app
            // recognises is listed; Headphones is left out.
            screen = Run("ble dorneTor-7F2 -58", "ble Headphones", "tap refresh");
            Assert.Contains("row 1: <icon f1a7> | dorneTor-7F2", screen);
            Assert.DoesNotContain("Headphones", screen);

            // With the radio off, refresh shows the turn-on message instead of a device list.
            screen = Run("ble off", "tap refresh");
            Assert.Contains("Please turn on bluetooth in your device.", screen);
        }

        // The phone's radio outlives the app in this process: leave it on, as a new phone has it.
        void IDisposable.Dispose()
        {
            // Turns the radio back on before the base Dispose stops the server and deletes the
            // phone's folder.
            Run("ble on");
            Dispose();
        }
    }
}
