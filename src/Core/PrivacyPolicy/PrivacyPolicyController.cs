/*
 * Creates a PrivacyPolicyDirector in Awake, then in Start loads the agreement from Resources and
 * shows it if needed; the SceneLoader scene is loaded once the director reports agreement.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core.PrivacyPolicy
{
    public class PrivacyPolicyController : MonoBehaviour
    {
        public Action<bool> OnAgreement;

        private PrivacyPolicyDirector _director;

        public bool IsAgreementConfirmed => _director.IsAgreementConfirmed;

        private void Awake()
        {
            _director = new PrivacyPolicyDirector();
            // Subscribed before Start because a stored matching version calls back synchronously
            // inside LoadAndShow, and that call must still trigger the scene load; the flag is
            // ignored.
            OnAgreement += isSuccess => SceneManager.LoadScene("SceneLoader");
        }

        private void Start()
        {
            LoadAndShow();
        }

        private void LoadAndShow()
        {
            _director.Initialize("Configs/PrivacyPolicy");
            _director.Subscribe(AgreementHandler);
            _director.LoadAndShow();
        }

        private void AgreementHandler(bool isSuccess)
        {
            OnAgreement?.Invoke(isSuccess);
        }

        [ContextMenu("CleanAgreenmentVersion")]
        public void CleanAgreenmentVersion()
        {
            PrivacyPolicyDirector.CleanAgreenmentVersion();
        }
    }
}
