/*
 * Loads the agreement config from a Resources text asset and compares its version with the one
 * saved in PlayerPrefs. If they match it reports success at once; otherwise it shows the view and
 * saves the version when the user agrees. The single subscriber set by Subscribe receives true in
 * both cases, and the verifier is static, so every instance shares the same stored key.
 */
using System;
using Core.PrivacyPolicy.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.PrivacyPolicy
{
    public class PrivacyPolicyDirector
    {
        public bool IsAgreementConfirmed => _verify.HasVersion();

        private static ConfigurationVerify _verify = new ConfigurationVerify("PrivacyPolicyVersion");

        private string _agreementPath;
        private AgreementConfig _agreementConfig;
        private IPrivacyPolicyView _view;
        private Action<bool> _callback;

        public PrivacyPolicyDirector()
        {
            // FindObjectOfType skips inactive objects, so the view component's own GameObject must
            // be active; the panel it shows is a separate object.
            _view = GameObject.FindObjectOfType<PrivacyPolicyView>();
        }

        public void Initialize(string agreementPath)
        {
            _agreementPath = agreementPath;
        }

        public void Initialize(AgreementConfig agreementConfig)
        {
            _agreementConfig = agreementConfig;
        }

        public void LoadAndShow()
        {
            TextAsset textFile = Resources.Load(_agreementPath) as TextAsset;
            // Turns the two-character sequences backslash-n and backslash-t into real newline and
            // tab characters; throws if no TextAsset exists at the path.
            var fileText = textFile.text.Replace("\\n", "\n").Replace("\\t", "\t");
            var config = JsonConvert.DeserializeObject<AgreementConfig>(fileText);
            AgreementLoadHandler(config);
        }

        private bool CheckVersion()
        {
            if (_verify.CompareVersion(_agreementConfig.Version))
            {
                SendCallback(true);
                return true;
            }

            // A mismatched version is erased before the agreement is shown, so closing the app
            // without answering leaves no stored version.
            CleanAgreenmentVersion();
            return false;
        }

        private void AgreementLoadHandler(AgreementConfig config)
        {
            _agreementConfig = config;

            if (!CheckVersion())
            {
                ShowAgreement();
            }
        }

        private void ShowAgreement()
        {
            _view.OnAgree(OnAgreeHandler);
            _view.Show(_agreementConfig);
        }

        private void OnAgreeHandler()
        {
            _verify.SetVersion(_agreementConfig.Version);
            SendCallback(true);
        }

        public void Subscribe(Action<bool> callback)
        {
            _callback = callback;
        }

        private void SendCallback(bool isSuccess)
        {
            _callback?.Invoke(isSuccess);
        }

        public static void CleanAgreenmentVersion()
        {
            _verify.CleanVersion();
        }
    }
}
