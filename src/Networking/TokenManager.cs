/*
 * Holds a token in a static field mirrored to PlayerPrefs under NetworkToken, loaded by the static
 * constructor with an empty-string fallback.
 */
using UnityEngine;

namespace Networking
{
    public class TokenManager
    {
        private static string _token;
        private const string PlayerPrefsTokenName = "NetworkToken";

        public static string Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
                // The value is saved to disk at once, then passed to Anal.AnalManager.TokenInfo.
                PlayerPrefs.SetString(PlayerPrefsTokenName, value);
                PlayerPrefs.Save();
                
                Anal.AnalManager.TokenInfo(value);
            }
        }
       
        static TokenManager()
        {
            _token = PlayerPrefs.GetString(PlayerPrefsTokenName, string.Empty);
        }

        public static void Reset()
        {
            // Only the stored key is deleted; the in-memory value returned by Token stays
            // unchanged.
            if (PlayerPrefs.HasKey(PlayerPrefsTokenName))
                PlayerPrefs.DeleteKey(PlayerPrefsTokenName);
        }
    }
}
