/*
 * Pairs an encrypted command with an ID and bases equality and hashing on that ID alone. This lets
 * the verifier's queue drop a second command for the same token or payment id.
 */
using System;

namespace GALMEZA.Billing.Verification
{
    public class PaymentNetData
    {
        public readonly string ID;

        public readonly byte[] CommandData;

        public PaymentNetData(string id, byte[] commandData)
        {
            ID = id;

            CommandData = commandData;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            PaymentNetData payment = obj as PaymentNetData;

            if(payment == null)
            {
                return false;
            }

            return ID.Equals(payment.ID);
        }
    }
}
