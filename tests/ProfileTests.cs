/*
 * Tests the Profile tab as alice: Refresh against an edited accounts file, the log-out and back
 * confirmations, and the Donate and Close ads purchases through CrossInAppBilling, checking both
 * the screen text and the stored purchase record.
 */
using System.IO;
using System.Text.Json.Nodes;
using OrganicFollowers.Plugins;
using OrganicFollowers.Plugins.Database.Operations;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace Tests
{
    public class ProfileTests : AppTest
    {
        [Fact]
        public void RefreshShowsTheNumbersOfTheFile()
        {
            SignIn("alice");
            var accounts = JsonNode.Parse(File.ReadAllText(Accounts));
            // Writes a following list holding only pk 2 into the first account of the file, so
            // Refresh must then show 1 above Following.
            accounts[0]["following"] = new JsonArray(2);
            File.WriteAllText(Accounts, accounts.ToJsonString());

            Assert.Contains("alice\n1\nPosts\n2\nFollowers\n1\nFollowing", Do("tap Refresh"));
        }

        [Fact]
        public void LogOutAsksThenClearsTheSettings()
        {
            SignIn("alice");
            Assert.Contains("alert: Exit: Do you want to log out? <Yes> <No>", Do("tap Log out"));
            Assert.StartsWith("tabs:", Do("answer No"));

            // After Yes the app is back on the login page with empty fields, and the saved session
            // stream is emptied.
            Assert.Contains("<Login> (disabled)", Do("tap Log out", "answer Yes"));
            Assert.Equal("", AppSettings.InstaApiStream);
        }

        [Fact]
        public void UnpaidDonateAndCloseAdsStoreNothing()
        {
            SignIn("alice");
            var screen = Do("tap Donate", "tap Close ads");

            Assert.DoesNotContain("(busy)", screen);
            Assert.DoesNotContain("alert", screen);
            // The stored record is read synchronously through Result, and null means nothing was
            // stored for the ads product.
            Assert.Null(new Common { ProductId = "ads" }.GetItem("1").Result);
        }

        [Fact]
        public void PaidCloseAdsStoresThePurchase()
        {
            SignIn("alice");
            // NextPurchase is handed out once, to the next purchase of ads, so only this tap is
            // paid.
            CrossInAppBilling.Current.NextPurchase = new InAppBillingPurchase { Id = "order-1", ProductId = "ads", PurchaseToken = "token-1" };

            Assert.Contains("alert: Success: Purchase successful <Ok>", Do("tap Close ads"));
            var record = new Common { ProductId = "ads" }.GetItem("1").Result;
            Assert.Equal(("order-1", "token-1", "alice", "Alice Archer"), (record.PurchaseId, record.PurchaseToken, record.UserName, record.FullName));
        }

        [Fact]
        public void BackOnTheTabsAsksBeforeExiting()
        {
            SignIn("alice");
            Assert.Contains("alert: Exit: Do you want to log out? <Yes> <No>", Do("back"));
            Assert.StartsWith("tabs:", Do("answer No"));
            Assert.False(Phone.IsClosed);
        }
    }
}
