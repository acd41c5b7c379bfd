/*
 * Opens the shop UI on click and keeps a badge showing how many things are waiting there. The
 * count is recomputed on enable and whenever mail changes, an ad-type purchase happens, or the
 * tutorial reaches Completed. Subscriptions are added in OnEnable and removed in OnDisable, so a
 * disabled button receives no events.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
	public class ShopButton : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _countOfNotif = null;
		[SerializeField] private GameObject _notifyGameObject = null;
		[SerializeField] private Button _button = null;

		private void OnEnable()
		{
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<MailStorageUpdatedEvent>(MailStorageUpdatedHandler);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<SharedLogic.ConcreteSharedLogic.src.Modules.PurchaseElementEvent>(PurchaseElementHandler);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo <SharedLogic.ConcreteSharedLogic.src.Modules.SetStepEvent>(SetTutorialStepHandler);
			UpdateNotifier();
		}

		private void OnDisable()
		{
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<MailStorageUpdatedEvent>(MailStorageUpdatedHandler);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<SharedLogic.ConcreteSharedLogic.src.Modules.PurchaseElementEvent>(PurchaseElementHandler);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<SharedLogic.ConcreteSharedLogic.src.Modules.SetStepEvent>(SetTutorialStepHandler);
		}

		void Start()
		{
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(() =>
			{
				Singleton<UnityCallSDK>.Instance.CloseBanner();
				Singleton<UnityCallSDK>.Instance.index = -1;
				// Runs Chaping two seconds later, after the shop UI has already been shown.
				Invoke("Chaping", 2);
				SingletonMonoBehaviour<SimpleUI>.Instance.Show<ShopManagerUI>();
			});
			_button.onClick.AddListener(PlayGUISound);
		}

		void Chaping()
		{
			Singleton<UnityCallSDK>.Instance.GameShop();
			// The PlayerPrefs flag sends the Game_OpenShopPeople report only on the first shop
			// opening on this device, while Game_OpenShopNum is sent on every call.
			if (PlayerPrefs.GetInt("Game_OpenShopPeople") == 0)
			{
				UnityCallSDK.U3dCallSDKGameProgress("Game_OpenShopPeople");
				PlayerPrefs.SetInt("Game_OpenShopPeople", 1);
			}
			UnityCallSDK.U3dCallSDKGameProgress("Game_OpenShopNum");
			// Clears other pending Chaping calls: two clicks within two seconds schedule two, and
			// the first run cancels the second.
			CancelInvoke("Chaping");
		}

		private void MailStorageUpdatedHandler(MailStorageUpdatedEvent eventData)
		{
			UpdateNotifier();
		}

		private void PurchaseElementHandler(SharedLogic.ConcreteSharedLogic.src.Modules.PurchaseElementEvent eventData)
		{
			// Only purchases of ad resources change the available ad count, so only they refresh
			// the badge.
			if (eventData.ShopResource.Ads)
				UpdateNotifier();
		}

		private void SetTutorialStepHandler(SharedLogic.ConcreteSharedLogic.src.Modules.SetStepEvent setStepEvent)
		{
			Debug.Log("SetTutorialStepHandler");
			// Ads are counted only once the tutorial is complete, so reaching Completed changes
			// the total.
			if (setStepEvent.TutorialStep == SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.Completed)
				UpdateNotifier();
		}

		private void UpdateNotifier()
		{
			var emailsCount = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().GetAllItems().Count;
			var tutorialModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.TutorialModule>();
			// The First call below throws if an active offer id has no matching
			// SpecialOfferConfig.
			var offersConfigs = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.SpecialOfferConfig>();

			if (tutorialModule.IsTutorialCompleted())
				emailsCount += SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule>().GetAvailableAdsCount();
			foreach (var specialOffer in SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SpecialOfferModule>().GetActveOffersIds())
			{
				if (offersConfigs.First(x => x.Id == specialOffer).InShop)
					emailsCount++;
			}


				// Example: 2 mails, a completed tutorial with 1 available ad, and 1 active offer
				// marked InShop give 4. With 0 the badge object is hidden, though the text is
				// still set to 0.
				_notifyGameObject.SetActive(emailsCount > 0);
			_countOfNotif.text = $"{emailsCount}";
		}

		private void PlayGUISound()
		{
			MasterAudio.PlaySound("GUI (1)");
		}
	}
}
