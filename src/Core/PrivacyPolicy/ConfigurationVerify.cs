/*
 * Stores and checks one integer version in PlayerPrefs under the key given to the constructor.
 */
using UnityEngine;

namespace Core.PrivacyPolicy
{
    public class ConfigurationVerify
    {
        private string _key;

        public ConfigurationVerify(string key)
        {
            _key = key;
        }

        public bool HasVersion()
        {
            return PlayerPrefs.HasKey(_key);
        }

        private int GetVersion()
        {
            return PlayerPrefs.GetInt(_key);
        }

        public void SetVersion(int value)
        {
            PlayerPrefs.SetInt(_key, value);
        }

        public bool CompareVersion(int compared)
        {
            // A missing key never matches, even for 0, although GetInt would return 0 for it.
            return HasVersion() && GetVersion() == compared;
        }

        public void CleanVersion()
        {
            if (HasVersion())
            {
                PlayerPrefs.DeleteKey(_key);
            }
        }
    }
}
