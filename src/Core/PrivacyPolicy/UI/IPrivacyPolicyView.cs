/*
 * Shows an agreement config and registers a callback for the agree action.
 */
using System;

namespace Core.PrivacyPolicy.UI
{
    public interface IPrivacyPolicyView
    {
        void Show(AgreementConfig config);
        void OnAgree(Action agreeCallback);
    }
}
