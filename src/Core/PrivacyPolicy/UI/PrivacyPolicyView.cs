/*
 * Shows the agreement text in a panel with a toggle and an accept button. The button is enabled
 * only while the toggle is on, and pressing it hides the panel and calls the callback set by
 * OnAgree.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Core.PrivacyPolicy.UI
{
    public class PrivacyPolicyView : MonoBehaviour, IPrivacyPolicyView
    {
        [SerializeField] private Text _text;
        [SerializeField] private Toggle _agreeToggle;
        [SerializeField] private Button _acceptBtn;
        [SerializeField] private GameObject _viewObj;
        [SerializeField] private Text _agreeBtnText;

        private Action _agreeCallback;
        private AgreementConfig _config;

        /// <summary>
        /// Listeners are added here and removed in OnDestroy, so they last as long as this
        /// component.
        /// </summary>
        private void Awake()
        {
            _agreeToggle.onValueChanged.AddListener(AgreeToggleHandler);
            _acceptBtn.onClick.AddListener(AcceptBtnHandler);
        }

        private void OnDestroy()
        {
            _agreeToggle.onValueChanged.RemoveListener(AgreeToggleHandler);
            _acceptBtn.onClick.RemoveListener(AcceptBtnHandler);
        }

        public void Show(AgreementConfig config)
        {
            _config = config;
            OnShow();
        }

        public void OnAgree(Action agreeCallback)
        {
            _agreeCallback = agreeCallback;
        }

        private void OnAgreeCallbackRecieved()
        {
            _agreeCallback?.Invoke();
        }

        private void OnShow()
        {
            SetLanguage();
            // Each Show starts with the toggle off and the button disabled, so agreeing needs a
            // fresh tick.
            _acceptBtn.interactable = false;
            _agreeToggle.isOn = false;
            SetActiveView(true);
        }

        private string GetText()
        {
            return _config.Agreement;
        }

        private string GetAgreeToggleText()
        {
            return "I agree";
        }

        private void AgreeToggleHandler(bool value)
        {
            _acceptBtn.interactable = value;
        }

        private void AcceptBtnHandler()
        {
            // The panel is hidden before the callback runs, since the controller's handler loads
            // another scene.
            SetActiveView(false);
            OnAgreeCallbackRecieved();
        }

        private void SetActiveView(bool isActive)
        {
            _viewObj.SetActive(isActive);
        }

        public void SetLanguage()
        {
            // Needs Show to have stored a config first; before that _config is null.
            _text.text = GetText();
            _agreeBtnText.text = GetAgreeToggleText();
        }
    }
}
