/*
 * Store kinds; GooglePlay, value zero, is the only one listed.
 */
namespace GALMEZA.Billing.Verification
{
    public enum StoreType
    {
        GooglePlay,
    }
}
