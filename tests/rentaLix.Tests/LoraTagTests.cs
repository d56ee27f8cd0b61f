/*
 * Drives the LoRa tag list and its switch-off dialog through the app as a scripted user, checking
 * both the rendered screen text and the server's in-memory schedules. Each test logs in and opens
 * the list through OpenTags, and OpenGateSensor then opens the first tag's dialog. ScheduleOf
 * reads back what the server stored for a device. Some tests edit State under a lock before
 * acting, either to empty the list or to make a schedule vanish while its dialog is open.
 */
using Xunit;

namespace rentaLix.Tests
{
    // Jobs #23 (TagListt lists the user's LoRa tags) and #24 (switch a tag off, cancel the schedule),
    // as bob (role 31: LoRa tags 201-203, 202 permanently off in the seed).
    public class LoraTagTests : AppTest
    {
        /// <summary>
        /// Logs in as the seeded user whose tags the tests expect and opens the tag list from the
        /// side menu; the other helpers assume this screen is showing.
        /// </summary>
        string OpenTags()
        {
            Login("bob", "bob123");
            return Run("menu", "tap LORA Tag");
        }

        // Opens the switch-off dialog of the first tag (Gate sensor, 201).
        string OpenGateSensor() => Run("tap 2");

        /// <summary>
        /// Returns null when the server holds no schedule for the device, which the cancel and
        /// refusal tests rely on; SingleOrDefault throws if two schedules share one device ID.
        /// </summary>
        RentalixServer.Schedule ScheduleOf(int id) => State.Schedules.SingleOrDefault(x => x.DeviceID == id);

        [Fact]
        public void ListsTheUsersLoraTags()
        {
            var screen = OpenTags();
            Assert.Contains("=== TagListt", screen);
            // Row 1 is checked with every column plus its Switch off action; rows 2 and 3 are
            // checked only in part.
            Assert.Contains("row 1: Friendly Name : Gate sensor | PID : 4101 | Sensor sleep time : 15 | Node ID : 11 | Switch off", screen);
            Assert.Contains("row 2: Friendly Name : Hive 1 | PID : 4102", screen);
            Assert.Contains("row 3: Friendly Name : Tractor | PID : 4103 | Sensor sleep time : 60 | Node ID : 13", screen);
            // Tags owned by another user must not appear in this user's list.
            Assert.DoesNotContain("Caravan", screen);
        }

        [Fact]
        public void UserWithoutLoraTagsSeesNoTags()
        {
            // Removing owner 2's tags from server state, under a lock on State, leaves the list
            // call with nothing to return.
            lock (State) State.LoraTags.RemoveAll(t => t.OwnerUserID == 2);
            var screen = OpenTags();
            Assert.Contains("No tags found", screen);
            Assert.DoesNotContain("row 1", screen);
        }

        [Fact]
        public void SwitchOffForHoursStoresScheduleAndTagShowsIt()
        {
            OpenTags();
            Assert.Contains("button [Save]", OpenGateSensor());
            var screen = Run("type SwitchOffNumber 5", "tap Save");
            Assert.Contains("Lora Tag saved successfully", screen);
            var schedule = ScheduleOf(201);
            Assert.False(schedule.IsDevicePermanentOff);
            Assert.Equal(5, schedule.DeviceHours);

            // OK closes the success popup, and tap 2 reopens the same tag, whose dialog now shows
            // the stored schedule instead of the blank form.
            screen = Run("tap OK", "tap 2");
            Assert.Contains("Time Start", screen);
            // Saving 5 hours and reopening at once shows the full 5 hours still remaining.
            Assert.Contains("Remaining Time 5 hours 0 minutes", screen);
            Assert.Contains("entry #SwitchOffNumber \"5\"", screen);
            Assert.Contains("button [Cancel]", screen);
        }

        [Fact]
        public void SwitchOffPermanentlyThenTagReportsItIsOff()
        {
            OpenTags();
            OpenGateSensor();
            var screen = Run("tap ManualSwitch", "tap Save");
            Assert.Contains("Lora Tag saved successfully", screen);
            Assert.True(ScheduleOf(201).IsDevicePermanentOff);

            screen = Run("tap OK", "tap 2");
            Assert.Contains("LoraTag is permanently off", screen);
            // A permanently off tag shows a notice instead of opening the switch-off dialog.
            Assert.DoesNotContain("DeactivateLoraTag", screen);
        }

        [Fact]
        public void SwitchOffPermanentlyIgnoresLettersLeftInTheHours()
        {
            OpenTags();
            OpenGateSensor();
            // A permanent switch-off skips the hour check, so letters left in the field do not
            // block the save.
            Assert.Contains("Lora Tag saved successfully", Run("type SwitchOffNumber ab", "tap ManualSwitch", "tap Save"));
            Assert.True(ScheduleOf(201).IsDevicePermanentOff);
        }

        [Fact]
        public void CancelPendingScheduleRemovesItAndClosesTheConfirmation()
        {
            OpenTags();
            OpenGateSensor();
            Run("type SwitchOffNumber 3", "tap Save", "tap OK");
            Assert.NotNull(ScheduleOf(201));
            OpenGateSensor();
            Assert.Contains("cancel this schedule", Run("tap Cancel"));

            var screen = Run("tap Yes");
            Assert.Contains("Switch off configuration cancel", screen);
            Assert.Null(ScheduleOf(201));

            screen = Run("tap OK");
            // After the result is confirmed, no popup remains on screen.
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("button [Save]", Run("tap 2"));
        }

        [Fact]
        public void CancelOfScheduleGoneMeanwhileShowsServerMessage()
        {
            OpenTags();
            OpenGateSensor();
            Run("type SwitchOffNumber 3", "tap Save", "tap OK");
            OpenGateSensor();
            Run("tap Cancel");
            // The schedule is deleted on the server after the confirmation opens, so Yes asks the
            // server to cancel a schedule it no longer has, and the app shows the server's reply
            // in an Alert.
            lock (State) State.Schedules.RemoveAll(x => x.DeviceID == 201);
            var screen = Run("tap Yes");
            Assert.Contains("Alert", screen);
            Assert.Contains("There is no such switch-off on this account.", screen);
        }

        [Fact]
        public void HoursOutsideOneToTwentyFourOrNotANumberOrMissingAreRefused()
        {
            OpenTags();
            OpenGateSensor();
            var screen = Run("tap Save");
            // Saving with no hours and no manual switch shows a prompt and leaves the dialog open
            // instead of saving.
            Assert.Contains("Next Manul Switch On", screen);
            Assert.Contains("popup DeactivateLoraTag", screen);

            // 25 is above the 1 to 24 range, so it is refused with the range message and the
            // dialog does not stay open.
            screen = Run("tap OK", "type SwitchOffNumber 25", "tap Save");
            Assert.Contains("Hours between", screen);
            Assert.DoesNotContain("popup DeactivateLoraTag", screen);

            screen = Run("tap OK", "tap 2", "type SwitchOffNumber ab", "tap Save");
            Assert.Contains("Numbers are allowed", screen);
            // None of the three attempts stored a schedule.
            Assert.Null(ScheduleOf(201));
        }
    }
}
