/*
 * Stores player settings in PlayerPrefs in two layers. SetSettingsByType writes a staged key named
 * after the type plus _preset, and GetSettingsByType reads the live key named by the type alone.
 * ApplySettings copies each staged value to its live key and pushes quality and volume to Unity
 * and MasterAudio. SetDeafultOptions fills the staged keys once from a device-based preset, and
 * onSettingsUpdated notifies listeners after changes.
 */
using System;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Core.Settings 
{
    public class SettingsController 
    {
        private class SettingsPreset 
        {
            public int Quality;
            public int Sensetivity;
            public float SoundLevel;
        }

        public enum SettingsType 
        {
            GlobalSettings,
            Sensetivity,
            SoundLevel,
            LanguageNumber,
            Postprocessing,
            FpsLock
        };

        /// <summary>
        /// Indexed by CheckAndroidDevicePower's score minus one, clamped to 0..2; Quality ends up
        /// passed to QualitySettings.SetQualityLevel.
        /// </summary>
        private static List<SettingsPreset> _presets = new List<SettingsPreset> {
            new SettingsPreset() { Quality = 0, Sensetivity = 5, SoundLevel = 1f },
            new SettingsPreset() { Quality = 2, Sensetivity =5, SoundLevel = 1f },
            new SettingsPreset() { Quality = 5, Sensetivity =5, SoundLevel = 1f }
        };
        /// <summary>
        /// Starts as a no-op delegate so it can be invoked before anyone subscribes.
        /// </summary>
        public static Action onSettingsUpdated = () => { };

        private static double _counterOfFullHDPixels = 1920 * 1080;

        public static void SetDeafultOptions() 
        {
            // Runs once, until the IsQualityOverrided flag set below is deleted, so later calls
            // don't overwrite the player's choices. Values go only to the staged keys, and they
            // take effect through the ApplySettings call that the language write below triggers.
            if (PlayerPrefs.GetInt("IsQualityOverrided", 0) != 1) 
            {
                int presetPickerIndex = 2;
                int deviceQuality = CheckAndroidDevicePower();
                // Example: shader level 45 on a 2560x1440 screen scores 2 and picks preset 1
                // (Quality 2); shader level 30 on 1280x720 scores 0, which is clamped to preset 0.
                presetPickerIndex = Mathf.Clamp(deviceQuality - 1, 0, 2);
                SettingsPreset currentPreset = _presets[presetPickerIndex];
                
                SetSettingsByType(SettingsType.GlobalSettings, currentPreset.Quality);
                SetSettingsByType(SettingsType.Sensetivity, currentPreset.Sensetivity);
                SetSettingsByType(SettingsType.SoundLevel, currentPreset.SoundLevel);
                
                SetSettingsByType(SettingsType.LanguageNumber,(int)GameLocalization.GetDefaultLanguage());
                PlayerPrefs.SetInt("IsQualityOverrided", 1);
            }
        }

        private static int CheckAndroidDevicePower() 
        {
            int result = 0;
            result = (SystemInfo.graphicsShaderLevel < 35) ? result : result + 1;
            // One point for shader level 35 or higher and one for more pixels than 1920x1080,
            // giving 0, 1 or 2.
            result = (Screen.currentResolution.height * Screen.currentResolution.width <= _counterOfFullHDPixels) ? result : result + 1;

            return result;
        }

        public static void SetSettingsByType(SettingsType type, float level) 
        {
            PlayerPrefs.SetFloat($"{type}_preset", level);
            
            if (type == SettingsType.LanguageNumber)
            {
                // Language is applied immediately, which also copies every other staged value to
                // its live key.
                ApplySettings();
            }

            onSettingsUpdated();
        }

        public static float GetSettingsByType(SettingsType type) 
        {
            switch (type) 
            {
                case SettingsType.GlobalSettings:
                    // Reads the live key. The fallbacks 3, 5 and 1 and the default language apply
                    // until ApplySettings has written that key. Postprocessing and FpsLock throw
                    // here; they go through the bool methods.
                    return PlayerPrefs.GetFloat(type.ToString(),
                        3f);
                case SettingsType.Sensetivity:
                    return PlayerPrefs.GetFloat(type.ToString(),
                        5f);
                case SettingsType.SoundLevel:
                    return PlayerPrefs.GetFloat(type.ToString(),
                        1f);
                case SettingsType.LanguageNumber:
                    return PlayerPrefs.GetFloat(type.ToString(),
                        (float)GameLocalization.GetDefaultLanguage());
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static void SetSettingsByTypeAsBool(SettingsType type, bool level)
        {
            // Stored as 0 or 1 in the staged key; the analytics calls report the live value, which
            // changes only after ApplySettings.
            PlayerPrefs.SetInt($"{type}_preset", level ? 1 : 0);
            onSettingsUpdated();
            if (type == SettingsType.LanguageNumber)
            {
                AnalManager.OnLanguageChange((int)PlayerPrefs.GetFloat( type.ToString(),
                    (float)GameLocalization.GetDefaultLanguage()));
            }

            if (type == SettingsType.GlobalSettings)
            {
                AnalManager.OnGraphChange((int)PlayerPrefs.GetFloat( type.ToString(),
                    3f));
            }
            
            if (type == SettingsType.Sensetivity)
            {
                AnalManager.OnSensChange((int)PlayerPrefs.GetFloat( type.ToString(),
                    5f));
            }

        }

        public static bool GetSettingsByTypeAsBool(SettingsType type)
        {
            switch (type)
            {
                case SettingsType.Postprocessing:
                    return PlayerPrefs.GetInt(type.ToString(),
                        0)!=0;
                case SettingsType.FpsLock:
                    return PlayerPrefs.GetInt(type.ToString(),
                        0)!=0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static void ApplySettings() 
        {
            UnitySharedLogic.Instance.Save();
            // Example: a staged quality of 7 is clamped to 5 before it is saved live and passed to
            // QualitySettings.
            int level = (int)PlayerPrefs.GetFloat(SettingsType.GlobalSettings + "_preset", 3);
            level = Mathf.Clamp(level,0,5);
            Debug.Log($" level in settings = {level}");
            PlayerPrefs.SetFloat(SettingsType.GlobalSettings.ToString(), level);
            QualitySettings.SetQualityLevel(level);
            var sens = PlayerPrefs.GetFloat(SettingsType.Sensetivity + "_preset", 5);
            PlayerPrefs.SetFloat(SettingsType.Sensetivity.ToString(), sens);
            float lang = PlayerPrefs.GetFloat(SettingsType.LanguageNumber + "_preset", 0);
            PlayerPrefs.SetFloat(SettingsType.LanguageNumber.ToString(), lang);
            int pp = PlayerPrefs.GetInt(SettingsType.Postprocessing + "_preset", 0);
            PlayerPrefs.SetInt(SettingsType.Postprocessing.ToString(), pp);
            int fps = PlayerPrefs.GetInt(SettingsType.FpsLock + "_preset", 0);
            PlayerPrefs.SetInt(SettingsType.FpsLock.ToString(), fps);
            
            ApplySoundSettings();

            OnSettingsUpdated();
        }

        public static void ApplySoundSettings()
        {
            PlayerPrefs.SetFloat(SettingsType.SoundLevel.ToString(),
                (PlayerPrefs.GetFloat(SettingsType.SoundLevel + "_preset")));
            UpdateVolumeLevel();
        }

        public static void UpdateVolumeLevel() 
        {
            UpdateVolumeLevel(GetSettingsByType(SettingsType.SoundLevel));
        }

        public static void UpdateVolumeLevel(float level) 
        {
            float fxLevel = MasterAudio.MasterVolumeLevel;
            MasterAudio.MasterVolumeLevel = level;

            float plLevel = MasterAudio.PlaylistMasterVolume;
            MasterAudio.PlaylistMasterVolume = level;
        }

        public static void OnSettingsUpdated() 
        {
            if (onSettingsUpdated != null) 
            {
                onSettingsUpdated();
            }
        }
    }
}
