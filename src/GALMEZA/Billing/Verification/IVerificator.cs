/*
 * A verifier exposes only which store type its purchases come from.
 */
namespace GALMEZA.Billing.Verification
{
    public interface IVerificator
    {
        StoreType StoreType { get; }
    }
}
