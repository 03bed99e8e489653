/*
 * Drives the Follow and Like tabs as erin through Phone commands, waits with Finish until the busy
 * overlay clears, and then checks the accounts file the app wrote and the page model's progress
 * text.
 */
using System.Linq;
using OrganicFollowers.PageModels;
using Xunit;

namespace Tests
{
    public class FollowAndLikeTests : AppTest
    {
        [Fact]
        public void FollowsTheFollowersOfAnAccount()
        {
            SignIn("erin");
            Do("tab Follow", "type User name or #hashtag alice", "tap Search");
            Finish();

            // Following reads the accounts file again, so this checks what the app saved, and the
            // array comparison also fixes the order.
            Assert.Equal(new long[] { 2, 4 }, Following("erin"));
            Assert.Equal("2/2", Model<FollowPageModel>().FollowLoad);
        }

        [Fact]
        public void FollowsEachOwnerOfAHashtagsPostsOnce()
        {
            SignIn("erin");
            Do("tab Follow", "type User name or #hashtag #sea", "tap Search");
            Finish();

            Assert.Equal(new long[] { 2, 3 }, Following("erin"));
            Assert.Equal("2/2", Model<FollowPageModel>().FollowLoad);
        }

        [Fact]
        public void FailedSearchWarnsAndEmptySearchIsDisabled()
        {
            SignIn("erin");
            Assert.Contains("<Search> (disabled)", Do("tab Follow"));

            var screen = Do("type User name or #hashtag nobody", "tap Search");
            Assert.Contains("alert: Warning: No account named nobody <Ok>", screen);
            // Answering Ok closes the warning, and the failed search must leave no busy overlay
            // behind.
            Assert.DoesNotContain("(busy)", Do("answer Ok"));
        }

        [Fact]
        public void LikesEachPostOfAHashtag()
        {
            SignIn("erin");
            Do("tab Like", "type Hashtag #sea", "tap Search");
            Finish();

            var likes = Account("bob")["media"].AsArray().Concat(Account("carol")["media"].AsArray()).Select(m => m["likes"].ToJsonString());
            // Each post's likes array is compared as JSON text, bob's posts before carol's, so the
            // order of posts within each account counts too.
            Assert.Equal(new[] { "[3,5]", "[5]", "[5]" }, likes);
            Assert.Equal("3/3", Model<LikePageModel>().LikeLoad);
        }
    }
}
