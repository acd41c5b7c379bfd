/*
 * Builds a popup that compares two saved progress states and lets the player keep one of them.
 * Each side shows its level and last timestamp. ShowInformation loads the prefab from Resources,
 * Setup fills the texts from localization keys chosen by connectionToGP, and SetupButtons wires
 * the two choices. Choosing the server side triggers a full scene reload, choosing the phone side
 * sets CanSave on the shared logic singleton, and both then close the window.
 */
using SharedLogic.Core;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.Modules;

namespace SimpleUI
{
	public class SaveDifferenceGP : PopUp
	{
		[SerializeField] private TextMeshProUGUI _onPhoneSaveInfo;
		[SerializeField] private TextMeshProUGUI _onServerSaveInfo;

		[SerializeField] private Button _setPhoneSave;
		[SerializeField] private Button _setServerSave;
		[SerializeField] private TextMeshProUGUI _setPhoneSaveBtnTextMesh;
		[SerializeField] private TextMeshProUGUI _setServerSaveBtnTextMesh;
		[SerializeField] private TextMeshProUGUI _chooseSaveInfoTitle;

		private static SaveDifferenceGP _instance;

		/// <summary>
		/// Fallback passed into the date text when a save has no timestamp recorded.
		/// </summary>
		private long _defaultTimeStamp = 63686941939938L;

		public static void ShowInformation(SharedLogicCore phoneData, SharedLogicCore serverData, bool connectionToGP)
		{
			// Does nothing while _instance is set, so a second call cannot stack another dialog.
			if (_instance != null)
			{
				return;
			}

			var go = Instantiate(UnityEngine.Resources.Load<GameObject>("UI/YesNoDialog/SaveDifferenceGP"));
			var instance = go.GetComponent<SaveDifferenceGP>();
			instance.Setup(phoneData, serverData, connectionToGP);
			instance.ShowWindow();
		}

		public void Setup(SharedLogicCore phoneData, SharedLogicCore serverData, bool connectionToGP)
		{
			//	 text constructor 
			var isPhoneTitle = $"{GameLocalization.Localize("current_progress_title_key")} \n";
			// Localized text stores line breaks as a literal backslash-n, and this turns them into
			// real newlines. The result is used as a format string with {0} for the level and {1}
			// for the date.
			var levelTextTemplate = GameLocalization.Localize("save_level_data_info").Replace("\\n", "\n");
			// connectionToGP only changes which localization keys are used; phoneData always fills
			// the first column and serverData the second.
			var anotherProgressTitle = !connectionToGP ? $"{GameLocalization.Localize("device_progress_title_key")} \n" : $"{GameLocalization.Localize("gp_progress_title_key")} \n";

			var currentProgressText = GetSaveInfoText(phoneData, isPhoneTitle, levelTextTemplate);
			var anotherProgressText = GetSaveInfoText(serverData, anotherProgressTitle, levelTextTemplate);

			var titleKey = !connectionToGP ? "choose_save_info_device_to_gp_key" : "choose_save_info_gp_to_device_key";
			var phoneBtnKey = !connectionToGP ? "save_progress_to_device_key" : "save_progress_to_gp_key";
			var serverBtnKey = !connectionToGP ? "load_progress_from_device_key" : "load_progress_from_gp_key";

			SetupTexts(
				GameLocalization.Localize(titleKey),
				GameLocalization.Localize(phoneBtnKey),
				GameLocalization.Localize(serverBtnKey),
				currentProgressText,
				anotherProgressText
				);
			SetupButtons();
		}

		private string GetSaveInfoText(SharedLogicCore data, string progressTitle, string progressDescriptionFormat)
		{
			var timestamp = data.Get<ExperienceModule>().GetLastTimestamp();
			timestamp = timestamp != 0 ? timestamp : _defaultTimeStamp;

			// The timestamp is treated as milliseconds: multiplying by 10000 gives DateTime ticks
			// of 100 ns. For example, 1500 becomes 15,000,000 ticks, 1.5 seconds past DateTime's
			// zero point. Format g is the culture's short date plus short time.
			var dateString = new DateTime(timestamp * 10000).ToString("g");

			return progressTitle +
				string.Format(progressDescriptionFormat, data.Get<ExperienceModule>().GetLvl(), dateString);
		}

		private void SetupTexts(string chooseSaveInfoTitle, string setPhoneSaveBtnTextMesh, string setServerSaveBtnTextMesh, string onPhoneSaveInfo, string onServerSaveInfo)
		{
			_chooseSaveInfoTitle.text = chooseSaveInfoTitle;
			_setPhoneSaveBtnTextMesh.text = setPhoneSaveBtnTextMesh;
			_setServerSaveBtnTextMesh.text = setServerSaveBtnTextMesh;

			_onPhoneSaveInfo.text = onPhoneSaveInfo;
			_onServerSaveInfo.text = onServerSaveInfo;
		}

		private void SetupButtons()
		{
			//SetEvent For ServerSave
			_setServerSave.onClick.RemoveAllListeners();
			// Listeners were cleared above, so repeated Setup calls add no duplicates. They run in
			// the order added, so the reload starts before the window is disabled.
			_setServerSave.onClick.AddListener(Core.SceneLoader.FullReload);
			_setServerSave.onClick.AddListener(DisableWindow);

			//SetEvent For PhoneSave
			_setPhoneSave.onClick.RemoveAllListeners();
			_setPhoneSave.onClick.AddListener(() => { SingletonMonoBehaviour<UnitySharedLogic>.Instance.CanSave = true; });
			_setPhoneSave.onClick.AddListener(DisableWindow);
		}
	}
}
