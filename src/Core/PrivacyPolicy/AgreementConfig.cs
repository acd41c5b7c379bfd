/*
 * Data read from the agreement JSON: a version number and the agreement text.
 */
namespace Core.PrivacyPolicy
{
    public class AgreementConfig
    {
        public int Version { get; set; }
        public string Agreement { get; set; }
    }
}
