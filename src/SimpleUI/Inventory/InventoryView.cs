/*
 * Runs the inventory screen: the player's pocket and bag grids sit beside one side panel, chosen
 * from the player doll with equipment slots, another storage, a common trade, a fabrique or the
 * trading view. Each Show method records the panel in CurrentContext, turns the screen on, hides
 * every panel, enables the chosen one and brings the screen to the front. At most one item
 * receiver is selected at a time, held in _selected. SetSelected clears old highlights and then
 * lights up the Use, Separate and Delete buttons that apply to it. The button handlers and the
 * double-click router act on that selection through the shared-logic modules and then usually
 * clear it.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
	public class InventoryView : MonoBehaviour
	{
		[SerializeField]
		private Button _useButton;
		[SerializeField]
		private Button _separateButton;
		[SerializeField]
		private Button _deleteButton;
		[SerializeField]
		private Button _closeButton;
		[SerializeField]
		private GameObject _proxyTransform;
		[SerializeField]
		private GameObject _playerDollGameObject;
		[SerializeField]
		private OtherInventory _otherInventory;
		[SerializeField]
		private TextMeshProUGUI _otherInventoryName;
		[SerializeField]
		private FabriqueView _fabriqueView;
		[SerializeField]
		private TradingView _tradingView;
		[SerializeField]
		private CommonTrade _commonTradeView;
		[SerializeField]
		private InventoryElementsController _pocketInventory;
		[SerializeField]
		private InventoryElementsController _bugInventory;
		[SerializeField]
		private Sprite _greenButtonBg;
		[SerializeField]
		private Sprite _grayButtonBg;

		/// <summary>
		/// Starts as an empty array so the loops in DeselectAll and ColoriseRecievers do nothing
		/// until Start fills it from the doll.
		/// </summary>
		private EquipmentSlot[] _equipmentSlots = new EquipmentSlot[0];

		/// <summary>
		/// Each Show method sets this, and ProccedDoubleClick reads it to decide what a double
		/// click does.
		/// </summary>
		public InventoryViewContext CurrentContext;

		private ItemsUsingModule _itemUsingModule;
		private EquipmentModule _equipmentModule;
		private StoragesModule _storagesModule;

		/// <summary>
		/// Guards Start, which PlayEquipingAnim also calls directly, so listeners are added and the
		/// grids are set up only once.
		/// </summary>
		private bool _inited;

		/// <summary>
		/// The one receiver the buttons act on, or null when nothing is selected.
		/// </summary>
		private IGameItemReciever _selected;
		[SerializeField] public float TakeAllCloseTimeOffset = 0.15f;

		private void Start()
		{
			if (!_inited)
			{
				// The lambdas passed to InventoryStorage capture pocketModule, so each grid reads
				// its current element list through it rather than a snapshot.
				var pocketModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
				_itemUsingModule = UnitySharedLogic.Instance.SharedLogic.Get<ItemsUsingModule>();
				_equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
				_storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
				
				_separateButton.onClick.AddListener(() =>
				{
					Separate();
					PlayGUISound();
				});
				_useButton.onClick.AddListener(() =>
				{
					Use();
					PlayGUISound();
				});
				_deleteButton.onClick.AddListener(() =>
				{
					DeleteHandler();
					PlayGUISound();
				});
				// The action buttons start inactive and only SetupButtons enables them, after
				// something is selected.
				_deleteButton.enabled = false;
				_useButton.enabled = false;
				_separateButton.enabled = false;
				// Passing true includes inactive children, so the slots are found even while the
				// doll panel is hidden.
				_equipmentSlots = _playerDollGameObject.GetComponentsInChildren<EquipmentSlot>(true);
				_closeButton.onClick.AddListener(() =>
				{
					// Closing is ignored during the ItemsEquiping and GetPirateLoot tutorial
					// steps, so the screen stays open for those steps.
					if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetStep() !=
					    TutorialStep.ItemsEquiping && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetStep() !=
					    TutorialStep.GetPirateLoot )
					{
						gameObject.SetActive(false);
					    PlayGUISound();}
				});
				
				// Both grids use PlayerInventoryId. The pocket is built with 0 and the bag with
				// PocketSize, and each reads its own element list from pocketModule.
				_pocketInventory.Init(new InventoryStorage(PlayerInventoryModule.PlayerInventoryId,0,()=>{return pocketModule.GetPocketElements();}),_proxyTransform.transform,this,-1);
				_bugInventory.Init(new InventoryStorage(PlayerInventoryModule.PlayerInventoryId,PlayerInventoryModule.PocketSize,()=>{return pocketModule.GetBagElements();}),_proxyTransform.transform,this,15);
				_inited = true;
			}
		}

		private void OnEnable()
		{
			// Multi-touch is off while the screen is open, and OnDisable turns it back on.
			Input.multiTouchEnabled = false;
			// Separate and Delete are shown only after the tutorial is completed.
			if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
			{
				_separateButton.gameObject.SetActive(true);
				_deleteButton.gameObject.SetActive(true);
			}
			else
			{
				_separateButton.gameObject.SetActive(false);
				_deleteButton.gameObject.SetActive(false);
			}
		}

		private void OnDisable()
		{
			// Clearing the selection here means the screen reopens with no highlight and gray,
			// inactive buttons.
			DeselectAll();
			Input.multiTouchEnabled = true;
		}

		/// <summary>
		/// Hides all five side panels so that only the panel the caller enables afterwards is
		/// visible.
		/// </summary>
		private void SetAllDisabled()
		{
			_otherInventory.gameObject.SetActive(false);
			_playerDollGameObject.SetActive(false);
			_fabriqueView.gameObject.SetActive(false);
			_tradingView.gameObject.SetActive(false);
			_commonTradeView.gameObject.SetActive(false);
		}
		
		public void ShowWtihPlayerDoll()
		{
			CurrentContext = InventoryViewContext.PlayerDoll;
			
			gameObject.SetActive(true);
			SetAllDisabled();
			_playerDollGameObject.gameObject.SetActive(true);
			// Moving the screen to the last sibling draws it above its siblings.
			transform.SetAsLastSibling();
			
		}

		public void ShowWithOtherStorage(int storageIndex, string storageName)
		{
			CurrentContext = InventoryViewContext.OtherStorage;
			
			gameObject.SetActive(true);
			SetAllDisabled();
			_otherInventory.gameObject.SetActive(true);
			// A null or empty name falls back to the localized container_key text.
			_otherInventoryName.text = string.IsNullOrEmpty(storageName)? GameLocalization.Localize("container_key"): GameLocalization.Localize(storageName);
			_otherInventory.ConfigureByStorage(storageIndex,this);
			transform.SetAsLastSibling();
		}

		public void ShowWithTrade(int tradeId, string tradeName)
		{
			CurrentContext = InventoryViewContext.CommonTrade;
			
			gameObject.SetActive(true);
			SetAllDisabled();
			_commonTradeView.gameObject.SetActive(true);
			_commonTradeView.ShowFor(tradeId,tradeName);
			transform.SetAsLastSibling();
		}

		public void ShowWithFabrique(int fabriqueId)
		{
			CurrentContext = InventoryViewContext.Fabrique;
			
			gameObject.SetActive(true);
			SetAllDisabled();
			_fabriqueView.gameObject.SetActive(true);
			_fabriqueView.ConfigureByFabrique(fabriqueId,this);
			transform.SetAsLastSibling();
		}
		
		public void ShowWithTrade()
		{
			CurrentContext = InventoryViewContext.TradingView;
			gameObject.SetActive(true);
			SetAllDisabled();
			_tradingView.gameObject.SetActive(true);
			transform.SetAsLastSibling();
		}

		public int GetOtherInventoryIndex()
		{
			return _otherInventory.StorageId;
		}

		public RectTransform GetTakeAllBtnRect() => _otherInventory.TakeAllBtnRect;

		public RectTransform GetUseBtnRect() => _useButton.GetComponent<RectTransform>();

		public RectTransform GetCloseBtnRect() => _closeButton.GetComponent<RectTransform>();
		
		public GameObject GetPocketInventoryGO() => _pocketInventory.gameObject;

		public RectTransform GetRectTransformByName(string nameOf) => _pocketInventory.GetItemRectTransformByName(nameOf);

		public bool IsSelectedItemByName(string nameOf) => _pocketInventory.IsSelectedItemByName(nameOf);

		/// <summary>
		/// Calls Start first so the slots are collected even if Unity has not run Start yet. Single
		/// throws unless exactly one slot has EquipType.weapon. The pocket grid then animates the
		/// item named weapon_machete_iron toward that slot's position.
		/// </summary>
		public void PlayEquipingAnim()
		{
			Start();
			Dictionary<string,Vector3> positionPairs = new Dictionary<string,Vector3>();
			positionPairs.Add("weapon_machete_iron",_equipmentSlots.Single(c=>c.GetEquipTypeOfSlot()==EquipType.weapon).transform.position);

			_pocketInventory.MoveItemImageTo(positionPairs);
		}

		public void StopPlayingEquipingAnim()
		{
			_pocketInventory.ClearAnimations();
		}

		void DeleteHandler()
		{
			// Chooses the delete action from the kind of selection. The equipment check runs
			// second, so it replaces the storage action if both casts succeed.
			var asStoragableSlot = _selected as IStoragableSlot;
			var asEquipmentSlot = _selected as EquipmentSlot;
			System.Action deleteAction = null;
			if(asStoragableSlot != null)
			{
				deleteAction = () =>
				{
					
					_storagesModule.RemoveAt(asStoragableSlot.StorageIndex, asStoragableSlot.IndexOfStack, false);
				};
			}

			if (asEquipmentSlot != null)
			{
				deleteAction = () =>
				{
					_equipmentModule.DeleteSlotitem(asEquipmentSlot.GetEquipTypeOfSlot());
				};
			}
			YesNoDialog.YesNoDialog.Show(
				GameLocalization.Localize("delete_item_confirm_title"), 
				GameLocalization.Localize("delete_item_confirm_descr"),
				GameLocalization.Localize("yes_button_key").ToUpperInvariant(), 
				() =>
				{
					// The delete runs, and the selection is cleared, only when the player
					// confirms. The cancel callback does nothing.
					deleteAction.Invoke();
					DeselectAll();
				}, 
				GameLocalization.Localize("cancel_key"), 
				() => { 
					
				});
		}

		/// <summary>
		/// For a consumable, the sound depends on which stat is larger: Thirst 30 and Hunger 10
		/// play Using_Drink, while equal values play Using_Eat_Chips.
		/// </summary>
		void Use()
		{
			bool consumablesUsing = _selected.Item is Consumables;
			
			if (consumablesUsing)
			{
				Consumables cons = (Consumables)_selected.Item;
				if (cons.Thirst > cons.Hunger)
					MasterAudio.PlaySound("Using_Drink");
				else
					MasterAudio.PlaySound("Using_Eat_Chips");
			}

			var castedStorablSlot = _selected as IStoragableSlot;
			var castedEquipmentSlot = _selected as EquipmentSlot;	
			if (castedStorablSlot != null)
			{
				// If the selected stack is already empty, the selection is cleared and nothing is
				// used.
				if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().GetAt(castedStorablSlot.StorageIndex,castedStorablSlot.IndexOfStack).IsEmpty())
				{
					DeselectAll();
					
					return;
				}
				
				Debug.Log(castedStorablSlot.IndexOfStack);
				_itemUsingModule.UseItem(castedStorablSlot.StorageIndex,castedStorablSlot.IndexOfStack);
			}
			else
			{
				// Among equipment slots only the fast slot can be used here, and any other slot
				// just clears the selection.
				if (castedEquipmentSlot == null || castedEquipmentSlot.GetEquipTypeOfSlot() != EquipType.fastslot)
				{
					DeselectAll();
					
					return;
				}
				_equipmentModule.UseFastUsageSlot();
				// After the fast-slot item is used, the selection is cleared once the slot no
				// longer holds an item.
				if (castedEquipmentSlot.Item == null)
					DeselectAll();
			}
			// After a consumable the selection stays, so Use can be pressed again on the same
			// stack. Any other item clears it.
			if(!consumablesUsing)
				DeselectAll();


		}

		/// <summary>
		/// Only inventory elements can be split. The storage splits the selected stack, and then
		/// the selection is cleared.
		/// </summary>
		void Separate()
		{
			var elem = _selected as InventoryElement;
			if (elem == null)
				return;
			elem.Storage.Separate(elem.IndexOfStack);
			DeselectAll();
		}

		/// <summary>
		/// Highlights valid drop targets for the panel that is active. The first active panel in
		/// the order doll, trading view, common trade wins. On the doll, the sending slot is never
		/// highlighted as its own target.
		/// </summary>
		public void ColoriseRecievers(IGameItemReciever sender)
		{
			if (_playerDollGameObject.activeInHierarchy)
			{
				foreach (var equipmentSlot in _equipmentSlots)
				{
					if (equipmentSlot.CanRecieve(sender) && equipmentSlot != (sender as EquipmentSlot))
					{
						equipmentSlot.SetSelected(true);
					}
				}
				return;
			}

			if (_tradingView.gameObject.activeInHierarchy)
			{
				_tradingView.ColoriseRecievers(sender);
				return;
			}

			if (_commonTradeView.gameObject.activeInHierarchy)
			{
				_commonTradeView.Colorise(sender);
				return;
			}
			
		}

		/// <summary>
		/// When byStorageRecalc is true and the selected inventory element still holds items, it is
		/// reselected to refresh its buttons instead of being cleared. SetSelected calls this with
		/// the default false, so the call never loops.
		/// </summary>
		public void DeselectAll(bool byStorageRecalc=false)
		{
			var elem = _selected as InventoryElement;
			if (byStorageRecalc && _selected != null && elem != null && !elem.StorageStack.IsEmpty())
			{
				SetSelected(_selected);
				return;
			}
			
			// Otherwise everything is reset: both grids, the equipment slots, the three buttons
			// and any side panel that is active.
			_pocketInventory.DeselectAllAtThis();
			_bugInventory.DeselectAllAtThis();
			_selected = null;
			_useButton.image.sprite = _grayButtonBg;
			_deleteButton.image.sprite = _grayButtonBg;
			_separateButton.image.sprite = _grayButtonBg;
			
			_useButton.enabled = false;
			_deleteButton.enabled = false;
			_separateButton.enabled = false;
			foreach (var equipmentSlot in _equipmentSlots)
			{
				equipmentSlot.SetSelected(false);
			}
			
			if (_otherInventory.gameObject.activeInHierarchy)
			{
				_otherInventory.DeselectAll();
			}

			if (_tradingView.gameObject.activeInHierarchy)
			{
				_tradingView.DeselectAll();
			}
			
			if (_fabriqueView.gameObject.activeInHierarchy)
			{
				_fabriqueView.DeselectAll();
			}

			if (_commonTradeView.gameObject.activeInHierarchy)
			{
				_commonTradeView.DeselectAll();
			}

		}

		/// <summary>
		/// The order matters here: DeselectAll first removes the old highlight and grays the
		/// buttons, and only then does SetupButtons enable what fits the new selection.
		/// </summary>
		public void SetSelected(IGameItemReciever elem)
		{
			DeselectAll();
			elem.SetSelected(true);
			_selected = elem;
			SetupButtons();

		}

		/// <summary>
		/// Only enables buttons and never disables them, so it depends on SetSelected having grayed
		/// them first.
		/// </summary>
		void SetupButtons()
		{
			var castedInventoryElement = _selected as InventoryElement;
			var castedEquipmentSlot = _selected as EquipmentSlot;
			var castedFabriqSlot = _selected as FabriqueSlot;

			var selectAndUse = (castedInventoryElement != null) || (castedFabriqSlot != null);
			// For an equipment slot, Delete is allowed for any type except bag, and for a bag only
			// when CanRemoveBug returns true.
			if (castedEquipmentSlot != null)
				selectAndUse = castedEquipmentSlot.GetEquipTypeOfSlot() != EquipType.bag || UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().CanRemoveBug();
			if (selectAndUse)
			{
				_deleteButton.enabled = true;
				_deleteButton.image.sprite = _greenButtonBg;
			}

			if (castedInventoryElement != null)
			{
				// Separate needs a free stack and more than one item. For example, a stack of 5
				// with a free stack enables it, but a stack of 1 does not.
				if (castedInventoryElement.Storage.GetFreeStacksCount() > 0 &&
				    castedInventoryElement.GetCount() > 1)
				{
					_separateButton.image.sprite = _greenButtonBg;
					_separateButton.enabled = true;
				}		
			}		

			// Inventory elements ask ItemsUsingModule whether they can be used. Equipment and
			// fabrique slots can be used only when they hold Consumables.
			bool canUse = false;
			if (castedInventoryElement != null)
				canUse = _itemUsingModule.CanUse(castedInventoryElement.Item.Id);
			else if (castedEquipmentSlot != null && castedEquipmentSlot.Item is Consumables)
				canUse = true;
			else if (castedFabriqSlot != null && castedFabriqSlot.Item is Consumables)
				canUse = true;
			if (canUse)
			{
				_useButton.image.sprite = _greenButtonBg;
				_useButton.enabled = true;
			}		
			
		}

		/// <summary>
		/// Routes a double click by CurrentContext, and the selection is always cleared at the end.
		/// </summary>
		public void ProccedDoubleClick(IGameItemReciever sender, GameItem item)
		{
			var castedInventoryElement = sender as InventoryElement;
			var storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
			switch (CurrentContext)
			{
					case InventoryViewContext.PlayerDoll:
						var itemType = item.GetType();
						
						// Uses exact type comparison, so subclasses of these types do not match.
						// Tools, armor and bags are selected and used, and consumables go to the
						// fast slot.
						if (itemType == typeof(ToolsGameItem) ||
						    itemType == typeof(ArmorDef) ||
						    itemType == typeof(BagDef))
						{
							SetSelected(castedInventoryElement);
							Use();
							break;
						}

						if (itemType == typeof(Consumables) )
						{
							_equipmentModule.EquipFastUsageSlot(castedInventoryElement.StorageIndex, castedInventoryElement.IndexOfStack);
							break;
						}
						break;
					
					case InventoryViewContext.OtherStorage:
						int plId = castedInventoryElement.Storage.StorageId;
						// Items go between storage 0 and the open storage. For example, plId 0
						// gives otherId equal to _otherInventory.StorageId, while plId 7 gives 0.
						int otherId = plId == 0 ? _otherInventory.StorageId : 0;
						storagesModule.AddFrom(plId, otherId, castedInventoryElement.IndexOfStack);
						break;
					case InventoryViewContext.CommonTrade:
						UnitySharedLogic.Instance.SharedLogic.Get<ItemsTradeModule>()
							.AddItemsFromPlayerInvetory(_commonTradeView.CurrentTradeIndex, castedInventoryElement.IndexOfStack);
						break;
					case InventoryViewContext.TradingView:
						UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>()
							.AddItemsFromPlayerStorage(castedInventoryElement.IndexOfStack);
						break;
					case InventoryViewContext.Fabrique:

						if (sender is InventoryElement)
						{
							InventoryElement elem = (InventoryElement) sender;
							int sourceId = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().GetConcreteFabriqueinfo(_fabriqueView.Fabriqueindex).InventoryId;
							// The inventory stack is swapped with stack 0 of the fabrique's
							// inventory. A double click on a fabrique slot instead takes its whole
							// stack back into the player inventory.
							storagesModule.Swap(elem.StorageIndex,sourceId, elem.IndexOfStack,0);
						}
						else if (sender is FabriqueSlot)
						{
							FabriqueSlot slot = (FabriqueSlot) sender;
							storagesModule.TakeAllFromConcreteStackToPlayerInventory(slot.StorageIndex, slot.IndexOfStack);
						}
						break;

			}
			DeselectAll();
		}

		void PlayGUISound()
		{
			MasterAudio.PlaySound("GUI (1)");
		}
		
	}
}
