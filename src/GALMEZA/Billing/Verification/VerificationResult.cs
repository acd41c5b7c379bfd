namespace GALMEZA.Billing.Verification
{
    public delegate void VerificationResultDelegate(VerificationResult result, IPurchaseData data);

    /// <summary>
    /// The status byte of the server's VERIFY_PAYMENT answer.
    /// </summary>
    public enum VerificationResult : byte
    {
        Success,
        Error,
        TryAgain,
    }
}
