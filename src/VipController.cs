/*
 * Answers whether the user is VIP, that is, holds the monthly subscription in the store, and what
 * that locks for a user who is not: the VIP songs and every keyboard instrument but the two
 * built-in ones (39 and 8).
 */
public class VipController
{
    public const string PRODUCT_ID_MONTHLY = "xdrum_vip_monthly";

    public static bool IsVip()
    {
        return Billing.BillingStore.IsSubscribed(PRODUCT_ID_MONTHLY);
    }

    public static bool IsMidiLocked(int type, string path, bool vipSong)
    {
        return vipSong && !IsVip();
    }

    public static bool IsKeyboardTuneLock(int program)
    {
        return program != 39 && program != 8 && !IsVip();
    }
}
