/*
 * Tests the Unfollow tab as alice: editing the white list, unfollowing all but white-listed
 * accounts, cancelling part way, and listing followed accounts that do not follow back.
 */
using OrganicFollowers.PageModels;
using OrganicFollowers.Plugins;
using Xunit;

namespace Tests
{
    public class UnFollowTests : AppTest
    {
        [Fact]
        public void WhiteListAddsNewestFirstAndDeletes()
        {
            SignIn("alice");
            Do("tab Unfollow", "tap White list", "type User name bob", "tap Add", "type User name dave", "tap Add");

            // The command with no text after the placeholder empties the entry, so Add with empty
            // text must add no row.
            Assert.EndsWith("row:\ndave\n<Delete>\nrow:\nbob\n<Delete>\n", Do("type User name", "tap Add"));
            Assert.EndsWith("<Add>\nrow:\nbob\n<Delete>\n", Do("tap Delete 1"));
        }

        [Fact]
        public void UnfollowLeavesWhiteListedAccountsFollowed()
        {
            SignIn("alice");
            // Set straight in the settings rather than through the White list page.
            AppSettings.WhiteList = ",dave";
            Do("tab Unfollow", "tap Unfollow");
            Finish();

            Assert.Equal(new long[] { 4 }, Following("alice"));
            Assert.Equal("2/2", Model<UnFollowPageModel>().UnFollowLoad);
        }

        [Fact]
        public void CancelStopsUnfollowPartWay()
        {
            SignIn("alice");
            AppSettings.UnFollowDelay = 500;
            // With 500 ms between unfollows, Cancel lands part way, so two followed accounts must
            // remain a second later.
            Do("tab Unfollow", "tap Unfollow", "tap Cancel", "wait 1");

            Assert.Equal(2, Following("alice").Length);
        }

        [Fact]
        public void UserListShowsTheFollowedAccountsThatDoNotFollowBack()
        {
            SignIn("alice");
            Assert.EndsWith("Don't stop following these users\nrow:\ncarol\n", Do("tab Unfollow", "tap User list"));
        }
    }
}
