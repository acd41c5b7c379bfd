/*
 * Purchase kinds: Consumable is zero and Subscription is one.
 */
namespace GALMEZA.Billing.Verification
{
    public enum PurchaseType
    {
        Consumable,
        Subscription,
    }
}
