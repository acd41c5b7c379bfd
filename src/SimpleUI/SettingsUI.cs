using Core.Settings;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// Settings window. Its sliders (SettingsElement) and the FPS lock toggle store pending values
    /// that closing the window applies; a new language is applied at once.
    /// </summary>
    public class SettingsUI : MonoBehaviour
    {
        [SerializeField] private Toggle _fpsLockToggle;
        [SerializeField] private Dropdown _languageDropdown;
        [SerializeField] private Button _closeButton;

        private void Start()
        {
            // Values are set before the listeners are added, so showing them writes nothing back.
            _fpsLockToggle.isOn = SettingsController.GetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock);
            _fpsLockToggle.onValueChanged.AddListener(isOn => SettingsController.SetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock, isOn));
            // The dropdown's options follow GameLocalization.LanguageType: en, es, pt, ru.
            _languageDropdown.value = (int)SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber);
            _languageDropdown.onValueChanged.AddListener(ChangeLanguage);
            _closeButton.onClick.AddListener(Close);
            _closeButton.onClick.AddListener(PlayGUISound);
        }

        private void ChangeLanguage(int language)
        {
            SettingsController.SetSettingsByType(SettingsController.SettingsType.LanguageNumber, language);
            GameLocalization.ChangeLanguage((GameLocalization.LanguageType)language);
        }

        private void Close()
        {
            SettingsController.ApplySettings();
            SimpleUI.Instance.Hide<SettingsUI>();
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
