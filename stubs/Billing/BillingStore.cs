// Stand-in for the store's billing (in-app subscriptions): no store here, so nothing is ever
// bought. The subscription answers unpaid; only test code may set `subscribed` (by reflection).
namespace Billing
{
    public static class BillingStore
    {
        private const string ProductId = "xdrum_vip_monthly";
        private const string Price = "$4.99";

        private static bool subscribed;

        public static bool IsSubscribed(string productId)
        {
            return subscribed && productId == ProductId;
        }

        public static string GetLocalizedPrice(string productId)
        {
            return productId == ProductId ? Price : null;
        }
    }
}
