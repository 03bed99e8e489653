/*
 * Stand-in for the Plugin.InAppBilling billing service. It answers unpaid: PurchaseAsync gives
 * null, unless a test's own call has set NextPurchase, which the next purchase of that product
 * hands out once.
 */
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBilling Current { get; } = new InAppBilling();
    }

    public class InAppBilling
    {
        public InAppBillingPurchase NextPurchase { get; set; }

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            var purchase = NextPurchase?.ProductId == productId ? NextPurchase : null;
            if (purchase != null)
                NextPurchase = null;
            return Task.FromResult(purchase);
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;
    }
}

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }
}
