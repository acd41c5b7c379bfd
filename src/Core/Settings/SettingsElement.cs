/*
 * Binds a slider to one float setting: the slider starts at the live value, and each change writes
 * the staged value and plays a GUI sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

namespace Core.Settings 
{
    public class SettingsElement : MonoBehaviour 
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private SettingsController.SettingsType _type;

        void Start() 
        {
            // Set before the listeners are added, so the initial value writes nothing and plays no
            // sound.
            _slider.value = SettingsController.GetSettingsByType(_type);
            _slider.onValueChanged.RemoveAllListeners();
            _slider.onValueChanged.AddListener(f => { SettingsController.SetSettingsByType(_type, f); });
            _slider.onValueChanged.AddListener(a => { PlayGUISound(); });
        }
        
        private void PlayGUISound() {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
