// Account set-up jobs: forgotten password (code by e-mail, code check, new password), sign-up with a
// device in stock (AccessKeyPage, RegistrationPage), completing a sign-up (CompleteRegistration) and
// the first-time password change.
using Xunit;

namespace rentaLix.Tests
{
    /// <summary>
    /// Each test drives the app with Run commands, reads the returned screen text, and checks the
    /// server's records in State as well (users, outbox, cubes, stock devices).
    /// </summary>
    public class AccountSetupTests : AppTest
    {
        /// <summary>
        /// Single throws unless exactly one user has that name, so after a rename the user must be
        /// looked up by the new name, as the plus-sign test does.
        /// </summary>
        RentalixServer.User User(string name) => State.Users.Single(u => u.UserName == name);

        // From the login screen to the reset-code page with "Already have a code".
        string TokenPageWithCode(string user)
        {
            Start();
            // The name typed on the login screen is carried onto the reset pages; "already"
            // reaches the code page without the mailed-code notice, as
            // TokenPageAcceptsOnlyTheRightCode checks.
            return Run("type Username " + user, "tap Forgot password", "tap already");
        }

        [Fact]
        public void ForgotPasswordMailsCodeOrShowsServerMessage()
        {
            Start();
            // An empty user name gives the app's own message; the outbox is checked only after the
            // unknown-name attempt too, so neither attempt may queue a mail.
            var screen = Run("tap Forgot password", "tap Send Verification");
            Assert.Contains("Username cant be", screen);
            // "tap OK" closes the alert before each retry; an unknown name shows the server's
            // refusal text.
            screen = Run("tap OK", "type Username nobody", "tap Send Verification");
            Assert.Contains("There is no account with this user name.", screen);
            Assert.Empty(State.Outbox);

            // A known user gets exactly one mail, at her stored address, carrying the reset code
            // the server holds for her.
            screen = Run("tap OK", "type Username alice", "tap Send Verification");
            Assert.Contains("=== TokenPage", screen);
            Assert.Contains("email verification code", screen);
            var mail = Assert.Single(State.Outbox);
            Assert.Equal("alice@example.test", mail.To);
            Assert.Contains(User("alice").ResetCode, mail.Body);
        }

        [Fact]
        public void TokenPageAcceptsOnlyTheRightCode()
        {
            var screen = TokenPageWithCode("alice");
            Assert.Contains("=== TokenPage", screen);
            Assert.Contains("entry \"alice\" (Username)", screen);
            Assert.DoesNotContain("email verification code", screen);

            // 000000 only needs to differ from alice's code; the error alert must be closed with
            // OK before the right code is typed.
            screen = Run("type Verification 000000", "tap Next");
            Assert.Contains("The verification code is wrong.", screen);
            screen = Run("tap OK", "type Verification " + User("alice").ResetCode, "tap Next");
            Assert.Contains("=== ConfirmPasswordPage", screen);
        }

        [Fact]
        public void ResetCodeIsMailedAndCheckedForAUserNameWithAPlus()
        {
            // The rename happens in the server state before the app starts; the test passes only
            // if the server finds "al+ice" both when mailing the code and when checking it.
            User("alice").UserName = "al+ice";
            Start();
            Assert.Contains("=== TokenPage", Run("type Username al+ice", "tap Forgot password", "tap Send Verification"));
            Assert.Contains("=== ConfirmPasswordPage", Run("type Verification " + User("al+ice").ResetCode, "tap Next"));
        }

        [Fact]
        public void NewPasswordReplacesTheOldOne()
        {
            TokenPageWithCode("alice");
            Run("type Verification " + User("alice").ResetCode, "tap Next");
            // Reset with both fields empty is refused, and closing the alert must leave no loading
            // indicator behind.
            var screen = Run("tap Reset");
            Assert.Contains("Confirm password can", screen);
            Assert.DoesNotContain("(loading...)", Run("tap OK"));
            // After "tap 2" the new password shows in plain text, and its strength reads Medium.
            screen = Run("type \"New Password\" Newpass1", "tap 2");
            Assert.Contains("entry \"Newpass1\" (New Password)", screen);
            Assert.Contains("Medium", screen);
            // A mismatched confirmation is refused without touching the server, which still holds
            // alice1.
            screen = Run("type \"Confirm Password\" Newpass2", "tap Reset");
            Assert.Contains("Entered Password and Confirm Password do not match.", screen);
            Assert.Equal("alice1", User("alice").Password);

            // On success the app returns to login; the old password now fails and the new one
            // reaches HomePage.
            screen = Run("tap OK", "type \"Confirm Password\" Newpass1", "tap Reset");
            Assert.Contains("=== LoginPage", screen);
            Assert.Equal("Newpass1", User("alice").Password);
            screen = Run("type Password alice1", "tap Login");
            Assert.Contains("The user name or password is wrong.", screen);
            screen = Run("tap OK", "type Password Newpass1", "tap Login");
            Assert.Contains("=== HomePage", screen);
        }

        [Fact]
        public void AccessKeyPageOpensRegistrationOnlyForADeviceInStock()
        {
            Start();
            // A product code alone is refused; SN9999 matches no stock record, while SN2001 with
            // PC100 does.
            var screen = Run("tap New Registration", "type \"Product Code\" PC100", "tap Next");
            Assert.Contains("Please select the product of interest accordingly.", screen);
            screen = Run("tap OK", "type \"Serial Number\" SN9999", "tap Next");
            Assert.Contains("No device in stock has this serial number and product code.", screen);
            screen = Run("tap OK", "type \"Serial Number\" SN2001", "tap Next");
            Assert.Contains("=== RegistrationPage", screen);
        }

        [Fact]
        public void RegistrationValidatesAndCreatesTheAccount()
        {
            Start();
            Run("tap New Registration", "type \"Product Code\" PC100", "type \"Serial Number\" SN2001", "tap Next");
            // Saving the empty form lists all four required-field messages at once.
            var screen = Run("tap Save");
            Assert.Contains("Please enter your Full Name.", screen);
            Assert.Contains("Please enter email", screen);
            Assert.Contains("Please enter your Confirm Email.", screen);
            Assert.Contains("Please select your DOB.", screen);

            // "john smith" comes back as "John smith", so the first letter is capitalised;
            // "john@example" is not accepted as valid, and the confirm-email required message goes
            // once that field is filled.
            screen = Run("type \"Full Name\" john smith", "type Email john@example", "type \"Confirm Email\" john@example");
            Assert.Contains("entry \"John smith\"", screen);
            Assert.Contains("Please enter your valid Email.", screen);
            Assert.DoesNotContain("Confirm Email.", screen);
            // Changing Email makes the two addresses differ, and the mismatch message shows before
            // any Save.
            screen = Run("type Email john@example.test");
            Assert.Contains("Entered Email and Confirm Email do not match.", screen);
            // 31-Feb-1990 fills the field, so the required message goes, but the save is refused
            // because no such date exists.
            screen = Run("type \"Confirm Email\" john@example.test", "type D.O.B 31-Feb-1990", "tap Save");
            Assert.DoesNotContain("Please select your DOB.", screen);
            Assert.Contains("The date of birth is not a valid date.", screen);

            // A valid save creates the user with the date kept as typed, and moves SN2001 out of
            // stock into a cube owned by the new user.
            screen = Run("tap OK", "type D.O.B 01-Jan-1990", "tap Save");
            Assert.Contains("Thank you", screen);
            Assert.Contains("=== LoginPage", Run("tap OK"));
            var john = State.Users.Single(u => u.Email == "john@example.test");
            Assert.Equal("01-Jan-1990", john.strDOB);
            Assert.Contains(State.Cubes, c => c.OwnerUserID == john.User_Idx && c.serial_no == "SN2001");
            Assert.DoesNotContain(State.StockDevices, d => d.serial_no == "SN2001");
        }

        [Fact]
        public void CompleteRegistrationValidatesAndCompletesTheSignUp()
        {
            // carol has not finished sign-up, so login lands on CompleteRegistration with her name
            // filled in and both Save and Cancel offered.
            var screen = Login("carol", "carol1");
            Assert.Contains("=== CompleteRegistration", screen);
            Assert.Contains("entry \"Carol Evans\" (Full Name)", screen);
            Assert.Contains("button [Save]", screen);
            Assert.Contains("button [Cancel]", screen);
            // The email check runs as the text changes, before any Save.
            screen = Run("type Email carol@bad");
            Assert.Contains("Please enter your valid Email.", screen);
            screen = Run("type Email carol@example.test", "tap Save");
            Assert.Contains("Please enter postal code.", screen);
            Assert.Contains("Please select country", screen);
            Assert.Contains("Please select your DOB.", screen);

            // The country popup must list every country the server holds.
            screen = Run("tap 8");
            Assert.Contains("=== popup CountryPopUp", screen);
            foreach (var country in State.Countries)
                Assert.Contains(": " + country.Text + " (tap)", screen);
            // Picking France fills the field and clears its message; the post code is quoted
            // because it holds a space.
            screen = Run("tap France", "type \"Mobile No\" 07700900003", "type Address1 \"3 High Street\"", "type \"Post Code\" \"CF3 1AB\"");
            Assert.Contains("entry \"France\"", screen);
            Assert.DoesNotContain("Please select country", screen);
            // Here the date is typed as eight digits, day, month, year: 31021990 (31 February) is
            // refused, and 01011990 is shown as 01-Jan-1990.
            screen = Run("type D.O.B 31021990");
            Assert.Contains("Date is incorrect.", screen);
            screen = Run("type D.O.B 01011990");
            Assert.Contains("entry \"01-Jan-1990\" (D.O.B)", screen);
            Assert.DoesNotContain("Date is incorrect.", screen);

            screen = Run("tap Save");
            Assert.Contains("Your signup completed.", screen);
            Assert.Contains("=== FirstTimeChangePassword", Run("tap OK"));
            var carol = User("carol");
            Assert.True(carol.IsSignUpCompleted);
            // France must be stored as country id 3, with the date, post code and mobile number as
            // entered.
            Assert.Equal(("01-Jan-1990", 3, "CF3 1AB", "07700900003"), (carol.strDOB, carol.CountryId, carol.ZipCode, carol.Mobile1));
        }

        [Fact]
        public void CountryListThatFailsToLoadShowsItsErrorAndThePickerStaysShut()
        {
            // With no country list on the server, the request made at login fails and its error is
            // shown; tapping the picker afterwards must leave the page open without an app error.
            State.Countries = null;
            Assert.Contains("The server could not handle this request", Login("carol", "carol1"));
            var screen = Run("tap OK", "tap 6");
            Assert.Contains("=== CompleteRegistration", screen);
            Assert.DoesNotContain("app error", screen);
        }

        [Fact]
        public void FirstTimePasswordChangeLeadsToTheDashboard()
        {
            // dave has not changed his first password, so login leads to the change page rather
            // than HomePage.
            var screen = Login("dave", "dave12");
            Assert.Contains("=== FirstTimeChangePassword", screen);
            screen = Run("tap Change password");
            Assert.Contains("Please Fill Password", screen);

            // abcde matches its confirmation but is rated Weak, and the page stays.
            screen = Run("type \"New Password\" abcde", "type \"Confirm New Password\" abcde", "tap Change password");
            Assert.Contains("Weak", screen);
            Assert.Contains("=== FirstTimeChangePassword", screen);
            // Only the new password is shown plain after "tap 2"; the confirmation stays masked,
            // the mismatch message appears at once, and a Change attempt leaves dave12 on the
            // server.
            screen = Run("type \"New Password\" Davepass1", "tap 2", "type \"Confirm New Password\" Davepass2");
            Assert.Contains("entry \"Davepass1\" (New Password)", screen);
            Assert.Contains("entry **** (Confirm New Password)", screen);
            Assert.Contains("Password and Confirm Password should match.", screen);
            Run("tap Change password");
            Assert.Equal("dave12", User("dave").Password);

            // A matching pair saves the password, marks it changed on the server and lets dave
            // reach HomePage with it.
            screen = Run("type \"Confirm New Password\" Davepass1", "tap Change password");
            Assert.Contains("Password changed successfully", screen);
            Assert.True(User("dave").IsPasswordChanged);
            screen = Run("tap OK", "type Password Davepass1", "tap Login");
            Assert.Contains("=== HomePage", screen);
        }
    }
}
