/*
 * Shows one build-site trade in the inventory. ShowFor fills the header, image and texts from the
 * PreBuilds entry whose Id matches the trade name and from that entry's product item. It then
 * hands the trade index to the requirements controller, which builds the slots. Update polls
 * ItemsTradeModule every frame to switch the complete button between enabled green and disabled
 * gray. The current trade index is shared by the button state, the change-event analytics and
 * OnDisable, with -1 meaning nothing is shown.
 */
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
	public class CommonTrade : MonoBehaviour
	{
		public int CurrentTradeIndex => _currentTradeIndex;

		[SerializeField]
		private CommonTradeREqurrementsController _сommonTradeRуqurrementsController;

		private ItemsTradeModule _itemsTradeModule;
		private Dictionary<int, TradeIteInfo> _info;
		
		[SerializeField] private Button _completeButton;
		[SerializeField] private Image _buttonImage;
		[SerializeField] private Sprite _grayButton;
		[SerializeField] private Sprite _greenButton;
		[SerializeField] private TextMeshProUGUI TopTItle;
		[SerializeField] private Image ImageOfTradeItem;
		[SerializeField] private TextMeshProUGUI TitleTExtOfTrade;
		[SerializeField] private TextMeshProUGUI DescriptionOfTrade;

		/// <summary>
		/// -1 marks "nothing shown" and is checked by Update and SendAnalyticsOfChange. ShowFor
		/// sets a real index only when the module knows that trade.
		/// </summary>
		private int _currentTradeIndex = -1;
		private string _currentTradeName;
		
		private void Start()
		{
			// The subscription is made once in Start, so change events for any trade arrive while
			// this component lives. The handler filters them down to the shown trade.
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<ItemsTradeChangeEvent>(SendAnalyticsOfChange);
		}

		private void SendAnalyticsOfChange(ItemsTradeChangeEvent obj)
		{
			// Events for other trades are ignored, and so is any event while nothing is shown. The
			// Exist check skips the report once the trade no longer exists in the module.
			if (_currentTradeIndex != -1 && obj.TradeID == _currentTradeIndex)
			{
				if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ItemsTradeModule>().Exist(obj.TradeID))
				{
					AnalManager.BuildSiteUpdate(_currentTradeName,
						SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ItemsTradeModule>()
							.GetInfo(obj.TradeID),
						SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>()
							.GetLvl(),
						SceneNames.CurrentScene);	
				}
			}
		}

		private void OnDisable()
		{
			// Resetting the index makes Update keep the button disabled and stops change analytics
			// until ShowFor runs again.
			_currentTradeIndex = -1;
			_completeButton.onClick.RemoveAllListeners();
		}

		public void ShowFor(int tradeIndx, string tradeName)
		{
			_itemsTradeModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ItemsTradeModule>();
			// For an index the module does not know, nothing changes, so the panel keeps its
			// previous content and index.
			if (_itemsTradeModule.Exist(tradeIndx))
			{
				_currentTradeIndex = tradeIndx;
				_currentTradeName = tradeName;
				
				var preBuild = ConcreteSharedLogic.src.Items.Definitions.GetAll<PreBuilds>().FirstF(c =>
				{
					return c.Id == tradeName;
				});
				
				var item = ConcreteSharedLogic.src.Items.Definitions.Get<GameItem>(preBuild.ProductID);

				TopTItle.text = GameLocalization.Localize(preBuild.GetNameKey());
				ImageOfTradeItem.sprite = preBuild.GetSprite();
						
				TitleTExtOfTrade.text = GameLocalization.Localize(item.GetNameKey());
				DescriptionOfTrade.text = GameLocalization.Localize(item.GetDescriptionKey());
				var hmm = _itemsTradeModule.GetInfo(tradeIndx);

				_сommonTradeRуqurrementsController.Setup(tradeIndx);

				// Clearing first leaves a single completion handler per shown trade. The lambda
				// captures the tradeIndx and tradeName of this call.
				_completeButton.onClick.RemoveAllListeners();
				_completeButton.onClick.AddListener(() =>
				{
					// Analytics and hiding the inventory happen only when CompleteTrade returns
					// true.
					if (_itemsTradeModule.CompleteTrade(tradeIndx))
					{
						AnalManager.BuildSiteComplete(tradeName,
							SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>()
								.GetLvl(), SceneNames.CurrentScene);
						
						SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Hide<InventoryView>();
					}
				} );
			}
		}

		private void Update()
		{
			// The -1 test comes first, so _itemsTradeModule, which is assigned only in ShowFor, is
			// not read before a trade was shown. On this early return the button sprite keeps its
			// last value.
			if (_currentTradeIndex == -1 || !_itemsTradeModule.Exist(_currentTradeIndex))
			{
				_completeButton.enabled = false;
				return;
			}

			var isCompleted = _itemsTradeModule.IsCompleted(_currentTradeIndex);
			
			_completeButton.enabled = isCompleted;
			_buttonImage.sprite = isCompleted ? _greenButton : _grayButton;
		}

		public void Colorise(IGameItemReciever sender)
		{
			_сommonTradeRуqurrementsController.Colorise(sender);	
		}

		public void DeselectAll()
		{
			_сommonTradeRуqurrementsController.DeselectAll();
		}
	}
}
