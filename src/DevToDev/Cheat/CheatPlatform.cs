/*
 * Declares a static helper that takes a memory stream and returns a certificate id string, plus
 * internal string constants naming a receipt check and a current-time query.
 */
using System.IO;


namespace DevToDev.Cheat
{
    public static class CheatClientPlatform {
        public static string GetCertificateId(MemoryStream memoryStream)
        {
            string certificateId = null;

            return certificateId;
        }
    }
    
    #region CheatNetwork Constants

    internal static class CheatNetworkConst
    {
        public static readonly string CHECK_RECEIPT = "check_receipt_v2";
        public static readonly string CHECK_TIMESTAMP = "get_current_time";
    }
  #endregion
}
