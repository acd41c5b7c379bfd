/*
 * Holds one language's key-to-text table, loaded from a JSON TextAsset, and translates keys
 * through the Localize string extension. The table is built lazily: the first Localize call loads
 * the language stored in settings and returns an empty string, and later calls look keys up.
 * ChangeLanguage reloads the table, and each load raises OnLocalizationChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Store;
using UnityEngine;

public static class GameLocalization
{
	public enum LanguageType
	{
		en,
		es,
		pt,
		ru
	}

	public static TextAsset en;

	public const string RESOURCE_PATH = "Localization";

	private const LanguageType DEFAULT_LANGUAGE = LanguageType.en;

	private static IDictionary<string, string> _localizationMap;

	public static event Action OnLocalizationChanged;

	private static void Initialize(LanguageType language)
	{
		Debug.LogError("language.name = " + language.ToString());
		var asset = Resources.Load<TextAsset>($"localization/{language.ToString()}");
		if (asset == null)
		{
			// When no resource exists for the requested language, the statically assigned en asset
			// is used, and only if that is also unset does loading throw.
			asset = en;
		}
		if (asset == null)
		{
			throw new NullReferenceException(
				$"Localization at path {RESOURCE_PATH}/{language.ToString()} not founded");
		}
		if (_localizationMap == null)
		{
			_localizationMap = new Dictionary<string, string>();
		}
		else
		{
			_localizationMap.Clear();
		}
		_localizationMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
		// The keys are copied to an array first because the loop writes values back into the same
		// dictionary.
		foreach (var key in _localizationMap.Keys.ToArray())
		{
			// Literal backslash-n pairs in the JSON values become real line breaks.
			_localizationMap[key] = _localizationMap[key].Replace(@"\n", Environment.NewLine);
		}
		RaiseOnLocalizationChanged();
	}

	public static string Localize(this string key)
	{
		if (!IsInitialized())
		{
			Initialize((LanguageType) Core.Settings.SettingsController.GetSettingsByType(Core.Settings.SettingsController.SettingsType.LanguageNumber));
			Debug.LogWarning("Localization is not initializaed! " + key);
			// The first call returns an empty string even for a key that exists once the table is
			// loaded.
			return string.Empty;
		}
		// A missing key or an empty translation returns the key itself, so an untranslated
		// "menu_play" shows as "menu_play".
		if (!_localizationMap.ContainsKey(key) || string.IsNullOrEmpty(_localizationMap[key]))
		{
			return key;
		}
		return _localizationMap[key];
	}

	private static bool IsInitialized()
	{
		return _localizationMap != null;
	}

	public static void ChangeLanguage(LanguageType language)
	{
		Initialize(language);
	}

	private static void RaiseOnLocalizationChanged()
	{
		if (OnLocalizationChanged != null)
		{
			OnLocalizationChanged();
		}
	}

	/// <summary>
	/// Every branch, including the default, returns LanguageType.en.
	/// </summary>
	public static LanguageType GetDefaultLanguage()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Portuguese: return LanguageType.en;
			case SystemLanguage.Russian: return LanguageType.en;
		}
		return LanguageType.en;
	}
}
