/*
 * Holds one store purchase and encodes it as the encrypted register command sent to the
 * verification server. The public getters and setters and the parameterless constructor are what
 * XmlSerializer needs to restore instances from saved snapshots. ToBytes writes a fixed field
 * order: a type byte, then the email, token and product id each with a length prefix, then the
 * application id, a consumable flag and the store. The buffer is then passed to
 * Utils.EncryptCommand.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    [Serializable]
    public class VerificationData : IPurchaseData
    {
        #region IPurchaseData Implementation
        public string Email { get; set; }

        public string ProductID { get; set; }

        public string Token { get; set; }

        public bool IsPurchasedByStore { get; set; }

        public PurchaseType Type { get; set; }

        public StoreType Store { get; set; }

        public Int64 PaymentID { get; set; }

        public string TransactionID { get; set; }
        #endregion

        #region Constructors
        public VerificationData(string productID, string token, string transactionId, string email, bool isPurchasedByStore, 
            PurchaseType type, StoreType store)
        {
            this.ProductID = productID;

            this.Token = token;
            
            this.Email = email;

            this.IsPurchasedByStore = isPurchasedByStore;

            this.Type = type;

            this.Store = store;

            this.TransactionID = transactionId;
        }

        public VerificationData()
        {}
        #endregion

        public byte[] ToBytes(byte applicationID)
        {
            string email = Email;

            string token = Token;

            string productID = ProductID;

            // Subscription purchases are written as 3 and every other type as 1; whether a
            // purchase is consumable goes in its own byte.
            byte type = (byte)(Type == PurchaseType.Subscription ? 3 : 1);

            byte isConsumable = (byte)(Type == PurchaseType.Consumable ? 1 : 0);

            Encoding encoding = System.Text.Encoding.UTF8;

            int length = sizeof(byte); // type

            // The prefix holds the string's character count cast to a byte; for ASCII text this
            // equals the number of UTF-8 bytes that follow.
            byte[] emailLength = new byte[] { (byte)email.Length };

            length += sizeof(byte);

            byte[] emailBuffer = encoding.GetBytes(email);

            length += emailBuffer.Length;

            // Tokens up to 255 characters get a two-byte prefix, 0 first and the length second.
            // Longer tokens get BitConverter's four bytes, in the platform's byte order.
            byte[] tokenLength = token.Length > 255 ? BitConverter.GetBytes(token.Length) : new byte[]{ 0, (byte)token.Length };

            length += sizeof(ushort);

            byte[] tokenBuffer = encoding.GetBytes(token);

            length += tokenBuffer.Length;

            byte[] productIDLength = new byte[] { (byte)productID.Length };

            length += sizeof(byte);

            byte[] productIDBuffer = encoding.GetBytes(productID);

            length += productIDBuffer.Length;

            // Example: a 5-character ASCII email, a 100-character token and product "gem" give 1 +
            // 1 + 5 + 2 + 100 + 1 + 3 + 3 = 116 bytes.
            length += sizeof(byte) * 3; // [application ID, [Consumable, StoreType]]

            using (MemoryStream memoryStream = new MemoryStream(length))
            {
                #region WRITING
                memoryStream.WriteByte(type);

                memoryStream.Write(emailLength, 0, emailLength.Length);

                memoryStream.Write(emailBuffer, 0, emailBuffer.Length);

                memoryStream.Write(tokenLength, 0, tokenLength.Length);

                memoryStream.Write(tokenBuffer, 0, tokenBuffer.Length);

                memoryStream.Write(productIDLength, 0, productIDLength.Length);

                memoryStream.Write(productIDBuffer, 0, productIDBuffer.Length);

                memoryStream.WriteByte(applicationID);

                memoryStream.WriteByte(isConsumable);

                memoryStream.WriteByte((byte)this.Store);
                #endregion

                byte[] buffer = memoryStream.GetBuffer();

                return Utils.EncryptCommand(buffer);
            }
        }
    }
}
