/*
 * The monthly subscription as the store offers it: its price, localized by the store.
 */
public class SubscribeController
{
    public static string mLocalizedPrice
    {
        get { return Billing.BillingStore.GetLocalizedPrice(VipController.PRODUCT_ID_MONTHLY); }
    }
}
