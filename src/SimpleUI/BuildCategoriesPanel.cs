/*
 * Plays the "GUI (1)" sound through MasterAudio whenever any of the listed toggles changes value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

namespace SimpleUI
{
    public class BuildCategoriesPanel : MonoBehaviour
    {
        [SerializeField]
        List<Toggle> _toggles;
        
        
        void Start()
        {
            foreach (var toggle in _toggles)
            {
                // The listener ignores isOn, so a sound plays both when a toggle turns on and when
                // it turns off.
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    PlayGUISound();
                });
            }
        }

        void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
