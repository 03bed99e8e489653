/*
 * Tests the login page through typed commands: the disabled Login button, a wrong password, the
 * code page for two-factor and challenged accounts, and reopening a saved session.
 */
using Xunit;

namespace Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void StartsOnTheLoginPageAndReopensASavedSessionOnTheTabs()
        {
            Assert.Contains("<Login> (disabled)", Phone.Screen());
            SignIn("alice");

            // A second Phone starts a new App on the same data folder, so it must open on the tabs
            // from the session saved by the first.
            var screen = new Phone.Phone().Screen();
            Assert.StartsWith("tabs: [Profile] Follow Like Unfollow", screen);
            Assert.Contains("alice\n1\nPosts\n2\nFollowers\n3\nFollowing", screen);
        }

        [Fact]
        public void LoginNeedsBothFieldsAndWarnsOfAWrongPassword()
        {
            Assert.Contains("<Login> (disabled)", Do("type User name alice"));
            Assert.Contains("alert: Warning: The password is wrong <Ok>", Do("type Password nope", "tap Login"));
            Assert.Contains("[User name: alice]", Do("answer Ok"));
        }

        [Fact]
        public void TwoFactorAccountSignsInOnlyWithItsCode()
        {
            Assert.Contains("[Verify code: ]", SignIn("bob"));
            Assert.Contains("alert: Warning: The code is wrong <Ok>", Do("type Verify code 1", "tap Login"));
            // enter raises the entry's Completed event, which must sign in just as tapping Login
            // does.
            Assert.Contains("bob\n2\nPosts", Do("answer Ok", "type Verify code 123456", "enter Verify code"));
        }

        [Fact]
        public void ChallengedAccountSignsInThroughTheCodePage()
        {
            SignIn("carol");
            Assert.Contains("carol\n1\nPosts", Do("type Verify code 654321", "tap Login"));
        }
    }
}
