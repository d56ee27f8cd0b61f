using Xunit;

namespace rentaLix.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void WithoutSavedTokenOpensLoginPage()
        {
            var screen = Start();
            Assert.Contains("=== LoginPage", screen);
            Assert.Contains("(Username)", screen);
            Assert.Contains("(Password)", screen);
            Assert.Contains("button [Login]", screen);
        }

        [Fact]
        public void WithSavedTokenOneTimeLoginOpensHomeWithoutLoginPage()
        {
            Login("alice", "alice1");
            var screen = Restart();
            Assert.Contains("HomePage", screen);
            Assert.DoesNotContain("LoginPage", screen);
        }

        [Fact]
        public void TypedNameReachesViewModelAndForgotPasswordOpensItsPage()
        {
            Start();
            var screen = Run("type Username alice", "tap Forgot password");
            Assert.Contains("=== ForgotPasswordPage", screen);
            // LoginPage's view model hands the typed name on to the next page.
            Assert.Contains("entry \"alice\" (Username)", screen);
        }
    }
}
