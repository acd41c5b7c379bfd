/*
 * Immutable set of three verification intervals. The verifier uses FirstMinuteVerifyTime as the
 * delayed-payment timer's period, and its defaults are 1, 600 and 60.
 */
namespace GALMEZA.Billing.Verification
{
    public sealed class VerificationTimers
    {
        public readonly float VerifyPaymentTime;

        public readonly float VerifyDelayPaymentTime;

        public readonly float FirstMinuteVerifyTime;

        public VerificationTimers(float paymentTime, float delayPaymentTime, float firstMinuteTime)
        {
            VerifyPaymentTime = paymentTime;

            VerifyDelayPaymentTime = delayPaymentTime;
            
            FirstMinuteVerifyTime = firstMinuteTime;
        }
    }
}
