/*
 * Shows one of a fabrique's three storage stacks (item, fire or result) in the inventory UI and
 * lets items move by drag, tap or double tap. Configure binds the slot to the fabrique's storage
 * and wires the touch handler events. Update polls the stack every frame, clearing the slot when
 * it empties and rebinding it when it fills. For the fire slot, Update also draws the remaining
 * fuel. Drops go through CanRecieve and RecieveGameItem, which swap stacks in StoragesModule,
 * while taps and double taps are passed on to InventoryView.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Fabriques
{
    public class FabriqueSlot : MonoBehaviour, IGameItemReciever, IStoragableSlot
    {
        [SerializeField] public FabriqueSlotType SlotType;
        [SerializeField] private Image _image;
        [SerializeField] private Text _countText;
        [SerializeField] private Image _fireImage;
        [SerializeField] private Image _selectedImage;

        [SerializeField] private UIGameItemTouchHandler _touchHandler;

        private ConcreteFabriqueState _fabriqueState;
        private StoragesModule _storagesModule;

        private Sprite _defaultIcon;

        private InventoryView _inventoryView;

        private IGameItemReciever _sender;


        #region accessors

        /// <summary>
        /// Stack position inside the fabrique's storage: Item 0, Fire 1, Result 2. Configure and
        /// Update use the same mapping when they fetch StorageStack.
        /// </summary>
        public int IndexOfStack
        {
            get
            {
                switch (SlotType)
                {
                    case FabriqueSlotType.Fire:
                        return 1;

                    case FabriqueSlotType.Item:
                        return 0;

                    case FabriqueSlotType.Result:
                        return 2;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public GameItemsStack StorageStack { get; private set; }
        public int StorageIndex { get; private set; }
        public ConcreteSharedLogic.src.Items.GameItem Item { get; private set; }

        #endregion


        #region mono

        /// <summary>
        /// Id of the bound item; Clear sets it to null, and Update reads that as unbound and calls
        /// Configure again once the stack fills.
        /// </summary>
        public string ItemId;

        private void Awake()
        {
            // The sprite set in the scene is kept so that Clear can restore it on the fire slot.
            _defaultIcon = _image.sprite;
            _selectedImage.enabled = false;
        }

        private void Start()
        {
            _inventoryView = SimpleUI.Instance.Get<InventoryView>();
        }

        

        /// <summary>
        /// Clear runs first, resetting the count, the image and the touch handler and calling
        /// ClearEvents before the handlers below are added again.
        /// </summary>
        public void Configure(ConcreteFabriqueState fabriqueId)
        {
            Clear();
            Item = null;

            _storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            _fabriqueState = fabriqueId;
            StorageIndex = fabriqueId.InventoryId;

            switch (SlotType)
            {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[1];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[0];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[2];
                    break;
            }

            if (StorageStack.IsEmpty())
            {
                // An empty item slot with a recipe in progress shows the product's icon at 30%
                // opacity and ignores raycasts, so the preview cannot be grabbed.
                if (SlotType == FabriqueSlotType.Item &&
                    _fabriqueState.CurrentReciepeInProgress != null)
                {
                    _image.enabled = true;
                    _image.raycastTarget = false;
                    _image.color = new Color(1f, 1f, 1f, 0.3f);
                    var itemId = Definitions.Get<FabriqueReciepes>(x => x.RecipeId ==
                                                                        _fabriqueState.CurrentReciepeInProgress)
                                    .ProductId;
                    _image.sprite = Definitions.Get<GameItem>(itemId).LoadIcon();
                }

                return;
            }

            Item = Definitions.Get<GameItem>(StorageStack.ItemId);
            ItemId = StorageStack.ItemId;

            _touchHandler.Configure(this, Item);
            _touchHandler.CustomProxyTransfrom = SimpleUI.Instance.transform;

            SetCount(StorageStack.Count);

            // During a drag the icon stays hidden even when the slot is rebound.
            _image.enabled = !_dragged;
            _image.sprite = Item.LoadIcon();
            _image.raycastTarget = true;
            _image.color = new Color(1f, 1f, 1f, 1f);


            _touchHandler.DragEndHitted += TrySend;
            // The fire slot reacts only to drags and double taps; tap selection is wired only for
            // the item and result slots.
            if (SlotType != FabriqueSlotType.Fire)
            {
                _touchHandler.OneClickEvent += ProceedOneClick;
                _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }

            _touchHandler.DoubleClickEvent += ProceedDoubleClick;
        }

        private void ProceedDoubleClick(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            Debug.Log("Double click slot fabrique");
            _inventoryView.ProccedDoubleClick(sender, item);
        }

        bool _canSelect;

        /// <summary>
        /// A first tap from a new or deselected sender arms selection on pointer up; a repeated tap
        /// from the same, still selected sender clears it, so tapping twice toggles the selection.
        /// </summary>
        private void ProceedOneClick(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            Debug.Log("one click slot fabrique");
            _canSelect = _sender != sender || !_selectedImage.enabled;
            _sender = sender;
            _inventoryView.DeselectAll(false);
        }

        /// <summary>
        /// On release, an armed tap selects the sender through InventoryView; otherwise the stored
        /// sender is forgotten, so the next tap arms selection again.
        /// </summary>
        private void ProceedOneClickPointerUp(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            if (_canSelect)
            {
                _inventoryView.SetSelected(sender);
            }
            else _sender = null;
        }

        private void TrySend(ConcreteSharedLogic.src.Items.GameItem item, IGameItemReciever sender,
            IGameItemReciever reciever)
        {
            // Dropping onto the slot the drag started from does nothing.
            if (reciever == sender)
            {
                return;
            }

            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }

        public bool CanRecieve(IGameItemReciever sender)
        {
            // The item slot accepts no drops. The fire and result slots accept stacks from
            // inventory elements or from another fabrique slot, but not from themselves.
            if (SlotType == FabriqueSlotType.Item)
            {
                return false;
            }

            return sender as InventoryElement != null ||
                   (sender as FabriqueSlot != null && sender as FabriqueSlot != this);
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            if (sender as InventoryElement != null)
            {
                // Swap exchanges the sender's stack, given by storage index and stack index, with
                // this slot's stack, so the dropped item and this slot's contents trade places.
                _storagesModule.Swap((sender as InventoryElement).StorageIndex, StorageIndex,
                    (sender as InventoryElement).IndexOfStack,
                    IndexOfStack);
            }

            // Stacks from another fabrique slot are swapped only when that slot is not the item
            // slot.
            if (sender as FabriqueSlot != null && ((FabriqueSlot) sender).SlotType != FabriqueSlotType.Item)
            {
                _storagesModule.Swap(((FabriqueSlot) sender).StorageIndex, StorageIndex,
                    ((FabriqueSlot) sender).IndexOfStack,
                    IndexOfStack);
            }
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        #endregion


        #region stuff

        public ConcreteSharedLogic.src.Items.GameItem GetCurrentItem()
        {
            return _touchHandler.Item;
        }

        public void SetSelected(bool value)
        {
            _selectedImage.enabled = value;
        }

        private bool _dragged;

        public void HideForDrag(bool val)
        {
            _dragged = val;
            _image.enabled = !val;
        }

        public void Clear()
        {
            ItemId = null;

            // When empty, the fire slot keeps its image and shows the scene's default icon; the
            // other slots hide the image.
            if (SlotType == FabriqueSlotType.Fire)
            {
                _image.sprite = _defaultIcon;
            }
            else
            {
                _image.enabled = false;
            }

            _touchHandler.Clear();
            _touchHandler.ClearEvents();

            SetCount(0);
        }

        public void SetCount(int count)
        {
            // Zero or negative counts show no text.
            _countText.text = (count > 0) ? IntToStringCacher.GetString(count) : string.Empty;
        }

        #endregion

        string _currItem;

        private void Update()
        {
            // Nothing to poll until Configure has bound a stack.
            if (StorageStack == null)
            {
                return;
            }

            // The stack is fetched again every frame, so changes made by the modules appear
            // without an event.
            switch (SlotType)
            {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[1];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[0];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[2];
                    break;
            }

            if (StorageStack.IsEmpty())
            {
                // _currItem makes Clear run once when the stack empties rather than on every
                // frame.
                if (!string.IsNullOrEmpty(_currItem))
                {
                    _currItem = string.Empty;
                    Clear();
                }
            }
            else
            {
                // A stack that fills while the slot is unbound (ItemId null after Clear) is bound
                // here through Configure.
                if (string.IsNullOrEmpty(ItemId))
                {
                    Configure(_fabriqueState);
                }

                SetCount(StorageStack.Count);

                _currItem = StorageStack.ItemId;
                _image.enabled = !_dragged;
                _image.sprite = StorageStack.Item.LoadIcon();
            }

            if (_fabriqueState != null && SlotType == FabriqueSlotType.Fire)
            {
                // Fuel duration is the stored start-to-end span when no fuel is set. Otherwise it
                // is the fuel's BaseFuelTime times 1000 times the furniture's BurningSpeed.
                long duration =
                    string.IsNullOrEmpty(_fabriqueState.CurrentFuel)
                        ? _fabriqueState.EndFuelTime - _fabriqueState.StartFuelTime
                        : (long) (Definitions.Get<ResourceGameItem>(_fabriqueState.CurrentFuel)
                                      .BaseFuelTime * 1000 * _fabriqueState.FurnitureItem.BurningSpeed);
                // diff is the time elapsed since the burn started, taken as the end minus the
                // duration. For example, with duration 60000 and EndFuelTime at now + 30000, the
                // start is now − 30000, so diff is 30000 and fill is 0.5. Past the end, fill
                // clamps to 0.
                var diff = SharedTime.GetTimestamp(true) - (_fabriqueState.EndFuelTime - duration);
                var fill = 1f - Mathf.Clamp01((float) diff / duration);
                // FabriquesModule is asked to update its state once, on the frame the bar reaches
                // empty.
                if (_fireImage.fillAmount != 0 && fill == 0)
                {
                    UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().UpdateState();
                }

                _fireImage.fillAmount = fill;
            }
        }
    }
}
