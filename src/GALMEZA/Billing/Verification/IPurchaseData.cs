/*
 * A purchase's payment id, token and type, serialized to bytes for an application id.
 */
namespace GALMEZA.Billing.Verification
{
    public interface IPurchaseData
    {
        long PaymentID { get; set; }

        string Token { get; }

        PurchaseType Type { get; }

        byte[] ToBytes(byte applicationID);
    }
}
