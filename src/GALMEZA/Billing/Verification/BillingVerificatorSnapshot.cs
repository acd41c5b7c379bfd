/*
 * Converts between the verifier's pending purchases and the XML text stored in PlayerPrefs. The
 * constructor keeps each item as VerificationData, SerializeToString writes the list with
 * XmlSerializer as UTF-8, and From parses it back. Both log errors instead of throwing:
 * SerializeToString then returns an empty string and From an empty snapshot.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    [Serializable]
    public class BillingVerificatorSnapshot
    {
        public List<VerificationData> Data;

        public BillingVerificatorSnapshot(List<IPurchaseData> data)
        {
            Data = new List<VerificationData>();

            foreach (var item in data)
            {
                // Items that are not VerificationData become null entries through the as cast.
                Data.Add(item as VerificationData);
            }
        }

        public string SerializeToString()
        {
            string result = string.Empty;

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Only the list is serialized, not the snapshot, so only VerificationData
                    // needs the parameterless constructor XmlSerializer requires.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<VerificationData>));

                    serializer.Serialize(stream, Data);

                    result = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception e)
            {
                Debug.Log("serialization err:" + e);
            }

            return result;
        }

        public static BillingVerificatorSnapshot From(string rawData)
        {
            if (!string.IsNullOrEmpty(rawData))
            {
                try
                {
                    var buffer = Encoding.UTF8.GetBytes(rawData);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<VerificationData>));

                    using (MemoryStream stream = new MemoryStream(buffer))
                    using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        List<VerificationData> verificationData = (serializer.Deserialize(reader) as List<VerificationData>);

                        List<IPurchaseData> purchaseData = new List<IPurchaseData>();
                        foreach (var item in verificationData)
                        {
                            purchaseData.Add(item as IPurchaseData);
                        }

                        return new BillingVerificatorSnapshot(purchaseData);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("deserialization err:" + e);
                }
            }

            // Empty, missing or unreadable text yields an empty snapshot rather than null, so
            // callers can iterate Data directly.
            return new BillingVerificatorSnapshot(new List<IPurchaseData>());
        }
    }
}
