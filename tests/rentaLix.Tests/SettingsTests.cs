/*
 * Walks the help menu, its web pages, the active devices list, password change, display mode,
 * language choice, support messages and account editing, and checks both the rendered screens and
 * server State. Help logs in and opens the help page, and most tests start there, using back to
 * return between entries. Restart checks that a choice survives an app restart. Some tests change
 * State directly to set up a refusal or a server failure.
 */
using Xunit;

namespace rentaLix.Tests
{
    // Help and settings (jobs 40-48) and the account screens (49, 50).
    public class SettingsTests : AppTest
    {
        /// <summary>
        /// Defaults to the first seeded account; passing other credentials opens the help page for
        /// a different user.
        /// </summary>
        string Help(string user = "alice", string password = "alice1")
        {
            Login(user, password);
            return Run("menu", "tap Help and Support");
        }

        [Fact]
        public void HelpListsItsEntriesAndEachOpensItsScreen()
        {
            var help = Help();
            // All eight entries must appear on the one help screen.
            foreach (var entry in new[] { "Active device", "Configuration", "Change Language", "Change password", "Display Mode", "Glossary", "How To Videos", "Support" })
                Assert.Contains(entry, help);
            // Each entry opens its own screen or popup, and back returns to the help page before
            // the next tap.
            Assert.Contains("=== ActiveDevice", Run("tap Active device"));
            Assert.Contains("=== ChangePassword", Run("back", "tap Change password"));
            Assert.Contains("=== MessageSupportPage", Run("back", "tap Support"));
            Assert.Contains("=== popup ChangeLanguage", Run("back", "tap Change Language"));
            Assert.Contains("=== popup DisplayMode", Run("back", "tap Display Mode"));
        }

        [Fact]
        public void GlossaryAndConfigurationShowTheServersPageInTheCurrentLanguage()
        {
            Help();
            var glossary = Run("tap Glossary");
            Assert.Contains("=== Glossary \"Glossary\"", glossary);
            // The web view points at the local test server, whose port varies, so only the address
            // prefix is checked.
            Assert.Contains("web http://127.0.0.1:", glossary);
            Assert.Contains("/dornetor/deviceadmin/glossary?lang=en", glossary);
            Assert.Contains("/dornetor/deviceadmin/Configuration?lang=en", Run("back", "tap Configuration"));
            // Switching to Welsh renames the menu and help entries, so the Welsh names are tapped
            // to reach the glossary again.
            Run("back", "tap Change Language", "tap WC", "tap Continue", "menu", "tap Cymorth a Chefnogaeth");
            var welsh = Run("tap Geirfa");
            // The page address now carries the new language code.
            Assert.Contains("/dornetor/deviceadmin/glossary?lang=cy", welsh);
        }

        [Fact]
        public void UserGuideShowsItsVideoPageAddress()
        {
            Help();
            Assert.Contains("web https://uat.guide-portal.example/App/Home/HowToVideo", Run("tap How To Videos"));
        }

        [Fact]
        public void ActiveDeviceDeregistersAnotherPhoneThenThisOneLogsOut()
        {
            Help();
            var list = Run("tap Active device");
            Assert.Contains("current device", list);
            Assert.Contains("Pixel 6 | Last Login :", list);
            // Single fails unless exactly one session belongs to that phone, so the deregistration
            // below acts on a known session.
            var other = State.Sessions.Single(x => x.PhoneModel == "Pixel 6");
            list = Run("tap 4");
            Assert.DoesNotContain("Pixel 6", list);
            // The server keeps the session object but marks it inactive, and the device drops out
            // of the list.
            Assert.False(other.Active);
            Assert.Contains("current device", list);
            // Tapping the current device's entry deregisters this phone and logs out to the login
            // page.
            Assert.Contains("=== LoginPage", Run("tap 2"));
        }

        [Fact]
        public void ChangePasswordChecksTheOldOneOnTheServerAndTheNewOneLogsIn()
        {
            Help();
            Run("tap Change password", "type \"Old Password\" wrong1", "type \"New Password\" abcde1", "type \"Confirm Password\" abcde1");
            // The server rejects the wrong old password and leaves the stored password unchanged.
            Assert.Contains("The current password is wrong.", Run("tap Change password"));
            Assert.Equal("alice1", State.Users.Single(u => u.UserName == "alice").Password);
            Run("tap OK", "type \"Old Password\" alice1");
            Assert.Contains("Password is changed", Run("tap Change password"));
            Assert.Contains("=== HelpPage", Run("tap OK"));
            // The saved login token outlives the password change, so Restart still signs in; the
            // explicit login that follows proves the new password works.
            Assert.Contains("=== HomePage", Restart());
            Run("menu", "tap Logout", "type Username alice", "type Password abcde1");
            Assert.Contains("=== HomePage", Run("tap Login"));
        }

        [Fact]
        public void ChangePasswordRules()
        {
            Help();
            Run("tap Change password");
            // The checks run in a fixed order (old, new, confirm, match), and each tap reports the
            // first one that fails.
            Assert.Contains("Please enter current password", Run("tap Change password"));
            Run("type \"Old Password\" alice1");
            Assert.Contains("Please enter new password", Run("tap Change password"));
            Run("type \"New Password\" abcde1");
            Assert.Contains("Please enter new Password again", Run("tap Change password"));
            Assert.Contains("Passwords do not match", Run("type \"Confirm Password\" abcde2", "tap Change password"));
            // Weak (letters only): refused without a call.
            var weak = Run("type \"New Password\" abcdef", "type \"Confirm Password\" abcdef", "tap Change password");
            // A password of letters only is refused on the phone: it is shown as Weak, no popup
            // opens and the server keeps the old password.
            Assert.Contains("Weak", weak);
            Assert.DoesNotContain("popup", weak);
            Assert.Equal("alice1", State.Users.Single(u => u.UserName == "alice").Password);
        }

        [Fact]
        public void DisplayModeIsKeptForTheNextStart()
        {
            Help();
            // The switch starts off, one tap turns it on, and the restart shows that the setting
            // was stored.
            Assert.Contains("switch #Switch off", Run("tap Display Mode"));
            Assert.Contains("switch #Switch on", Run("tap Switch"));
            Restart();
            Assert.Contains("switch #Switch on", Run("menu", "tap Help and Support", "tap Display Mode"));
        }

        [Fact]
        public void LanguageChosenInHelpGivesWelshTextsAndIsKept()
        {
            Help("bob", "bob123");
            var home = Run("tap Change Language", "tap WC", "tap Continue");
            // Choosing Welsh reloads Home with Welsh titles and menu labels, and the choice
            // survives a restart.
            Assert.Contains("=== HomePage \"Hafan\"", home);
            Assert.Contains("Allgofnodi", home);
            Assert.Contains("Cymorth a Chefnogaeth", Run("menu"));
            Assert.Contains("=== HomePage \"Hafan\"", Restart());
        }

        [Fact]
        public void LanguageChosenOnLoginScreenIsKept()
        {
            Start();
            // The preselected button is no pick: confirming straight away applies nothing.
            var popup = new rentaLix.GlobalPopUpAndLoading.ChangeLanguage(() => { });
            // Reads the non-public Language field by reflection; if the field is renamed, GetField
            // returns null and the test fails.
            Assert.Equal("", popup.GetType().GetField("Language", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup));
            var login = Run("tap Eng", "tap WC", "tap Continue");
            Assert.Contains("button [Mewngofnodi]", login);
            Assert.Contains("(Enw defnyddiwr)", login);
            Assert.Contains("button [Mewngofnodi]", Restart());
            // The Welsh login screen's language buttons switch back to English, and tap 7 confirms
            // the choice.
            Assert.Contains("button [Login]", Run("tap Wel", "tap EC", "tap 7"));
        }

        [Fact]
        public void SupportMessageWithCubeAndPhotoIsStored()
        {
            Help();
            // The image written to the temp folder is the file the photo step attaches.
            var photo = Path.Combine(Path.GetTempPath(), "rentalix-support.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            var page = Run("tap Support");
            Assert.Contains("Garden Cube (tap)", page);
            // Validation checks the subject first and then the description, and neither refusal
            // stores a message.
            Assert.Contains("Please Select Subject", Run("tap Send"));
            Run("tap Select Subject", "tap App");
            Assert.Contains("Please enter description.", Run("tap Send"));
            Assert.Empty(State.SupportMessages);
            // tap 2 opens the cube picker, then a photo is attached and the description is typed
            // into entry 5.
            Run("tap 2", "tap Shed Cube", "photo " + photo, "tap Add more picture", "type 5 the app stops");
            Assert.Contains("Thank you, we will respond", Run("tap Send"));
            var m = Assert.Single(State.SupportMessages);
            // Subject 2 is the App choice, and the stored description begins with a capital
            // although it was typed in lower case.
            Assert.Equal((2, "The app stops", true), (m.Subject, m.Description, m.HasPicture));
            Assert.Equal(State.Cubes.Single(c => c.FriendlyName == "Shed Cube").device_idx, m.CubeOrTagID);
        }

        [Fact]
        public void SupportMessageSendsThePreselectedCube()
        {
            Help();
            Run("tap Support", "tap Select Subject", "tap Cube", "type 5 no alerts");
            Run("tap Send");
            // When no cube is picked, the cube preselected on the support page is the one sent.
            Assert.Equal(State.Cubes.Single(c => c.FriendlyName == "Garden Cube").device_idx, Assert.Single(State.SupportMessages).CubeOrTagID);
        }

        [Fact]
        public void MyAccountShowsTheProfileAndEditAccountSavesIt()
        {
            Login("alice", "alice1");
            var account = Run("menu", "tap My Account");
            Assert.Contains("Name : Alice Hughes", account);
            Assert.Contains("Country : United Kingdom", account);
            Assert.Contains("Mobile No: 1 : 07700900001", account);
            // tap 6 opens the country list, and Ireland is chosen from it.
            Run("tap Edit Account", "type FName Alicia", "type Address1 \"2 Low Road\"", "type \"Mobile No: 2\" 07700900099", "tap 6", "tap Ireland");
            Assert.Contains("Profile is updated", Run("tap Update Profile"));
            account = Run("tap OK", "menu", "tap My Account");
            Assert.Contains("Name : Alicia Hughes", account);
            Assert.Contains("Address1 : 2 Low Road", account);
            Assert.Contains("Country : Ireland", account);
            Assert.Contains("Mobile No: 2 : 07700900099", account);
            // The edit reached the server's user record, not just the screen.
            Assert.Equal("Alicia", State.Users.Single(u => u.UserName == "alice").FName);
        }

        [Fact]
        public void EditAccountRefusesEmptyFieldsAndABadMobile()
        {
            Login("alice", "alice1");
            Run("menu", "tap My Account", "tap Edit Account");
            Assert.Contains("Please describe your problem", Run("type FName \"\"", "tap Update Profile"));
            Assert.Contains("Mobile No Between 11 and 14", Run("tap OK", "type FName Alice", "type \"Mobile No: 1\" 12345", "tap Update Profile"));
            // The short mobile number was refused, so the server keeps the old one.
            Assert.Equal("07700900001", State.Users.Single(u => u.UserName == "alice").Mobile1);
            // Without the server's country list the country row tells why no list opens.
            State.Countries = null;
            Assert.Contains("The server could not handle this request", Run("tap OK", "back", "tap Edit Account", "tap OK", "tap 6"));
        }
    }
}
