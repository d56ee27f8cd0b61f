/*
 * Checks where the app lands on launch: the login page when no token is saved, or Home straight
 * away when an earlier login left one.
 */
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

        /// <summary>
        /// Login saves a token, so Restart signs in silently and the login page never appears.
        /// </summary>
        [Fact]
        public void WithSavedTokenOneTimeLoginOpensHomeWithoutLoginPage()
        {
            Login("alice", "alice1");
            var screen = Restart();
            Assert.Contains("HomePage", screen);
            Assert.DoesNotContain("LoginPage", screen);
        }
    }
}
