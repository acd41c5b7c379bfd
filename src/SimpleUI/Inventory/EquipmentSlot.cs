/*
 * A UI slot tied to one equipment kind (_type) that mirrors what the EquipmentModule has equipped
 * for that kind and lets the player move items by dragging, clicking and double-clicking. When the
 * slot is enabled, and on every armor, bag, weapon or quick-use change event, ConfigureByModule
 * rebuilds it. It first resets the slot to empty, then fills in the icon, count and durability
 * source if the module holds a stack for this kind, and wires the touch handler's events. Update
 * reads the stored durability function every frame to colour and fill the bar. A drop goes through
 * CanRecieve and then RecieveGameItem, which calls the module's equip methods.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;

using UnityEngine;
using UnityEngine.UI;


namespace SimpleUI.Inventory
{
    public class EquipmentSlot : MonoBehaviour, IGameItemReciever
    {
        [SerializeField]
        Image _icon;

        [SerializeField]
        Text _count;

        [SerializeField]
        Image _durabilityImage;

        [SerializeField]
        Image _setSelectedImage;

        [SerializeField]
        GameObject _durabilityGo;

        [SerializeField]
        UIGameItemTouchHandler _touchHandler;

        [SerializeField]
        private Image _defaultImage;

        private GameItemsStack _storageStack;
        /// <summary>
        /// True only while the shown item has a durability bar; Update and HideForDrag check it
        /// before touching the bar.
        /// </summary>
        private bool _isDurable = false;

        private EquipmentModule _equipmentModule;


        private InventoryView _inventoryView;

        /// <summary>
        /// The sender from the last one-click, compared on the next click to tell a repeat click
        /// from a new one.
        /// </summary>
        private IGameItemReciever _sender;

        /// <summary>
        /// Set in the Inspector. It decides which equipment stack the slot shows, which drops it
        /// accepts and which equip call a drop makes.
        /// </summary>
        [SerializeField]
        private EquipType _type;

        /// <summary>
        /// Computed on pointer-down in ProceedOneClick and read on the matching pointer-up.
        /// </summary>
        private bool _canSelect = false;

        private bool _isEmpty = false;

        private int _countOfItem;

        /// <summary>
        /// Returns the bar's fill from 0 to 1. It is set per kind in ConfigureByModule and is left
        /// unchanged by SetEmpty; Update stays idle anyway because _isDurable is false.
        /// </summary>
        Func<float> _getDurability = null;

        public IInventoryStorage Storage
        {
            get;
            private set;
        }

        public GameItem Item
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }

        void Awake()
        {
            // Awake runs before OnEnable, so the module is already set when OnEnable calls
            // ConfigureByModule.
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }

        void Start()
        {
            // Start runs after the first OnEnable, so ConfigureByModule must not need
            // _inventoryView; only the click and drag handlers use it.
            _inventoryView = SingletonMonoBehaviour<SimpleUI>.Instance.Get<InventoryView>();
        }

        public EquipType GetEquipTypeOfSlot()
        {
            return _type;
        }


        void OnEnable()
        {
            ConfigureByModule();
            // Each of the four events triggers a full rebuild whatever its data. OnDisable removes
            // the same method groups.
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<ArmorChangeEvent>(ArmorChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<BugChangeEvent>(BugChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
        }

        void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<ArmorChangeEvent>(ArmorChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<BugChangeEvent>(BugChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
        }


        private void FastUsageSlotChangedHandler(FastUsageSlotChangeEvent eventData){
            ConfigureByModule();
        }

        private void BugChangeHandler(BugChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void ArmorChangeHandler(ArmorChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void WeaponChangeHandler(WeaponChangeEvent eventData)
        {
            ConfigureByModule();
        }


        private void ConfigureByModule()
        {
            // SetEmpty also runs ClearEvents on the touch handler, before the handlers at the end
            // of this method are added again.
            SetEmpty();

            switch (_type)
            {
                case EquipType.weapon:
                    {
                        GameItemsStack stack = _equipmentModule.GetInfo().GetEquip(EquipType.weapon);
                        if (!stack.IsEmpty())
                        {
                            _isDurable = true;
                            Item = stack.Item;
                            SetCount(1);
                            SetImage(Item.LoadIcon());
                            // The weapon fill comes straight from the module rather than from the
                            // stack.
                            _getDurability = _equipmentModule.GetMainWeaponDurabilityNormalized;
                            _durabilityGo.SetActive(true);
                            _touchHandler.Configure(this, Item);
                            _isEmpty = false;
                        }
                        break;
                    }

                case EquipType.bag:
                    {
                        GameItemsStack stack = _equipmentModule.GetInfo().GetEquip(EquipType.bag);
                        if (!stack.IsEmpty())
                        {
                            _isDurable = false;
                            Item = stack.Item;
                            SetCount(1);
                            SetImage(Item.LoadIcon());
                            // Bags have no durability, so the bar stays hidden and Update does
                            // nothing.
                            _getDurability = null;
                            _durabilityGo.SetActive(false);
                            _touchHandler.Configure(this, Item);
                            _isEmpty = false;
                        }
                        break;
                    }

                case EquipType.fastslot:
                {
                    GameItemsStack fastItem = _equipmentModule.GetInfo().GetEquip(EquipType.fastslot);
                    if (!fastItem.IsEmpty())
                    {
                        Item = fastItem.Item;
                        if (Item is IDurabityble)
                        {
                            _durabilityGo.SetActive(true);
                            // The lambda keeps the stack fetched here and reads the Item property
                            // each time it runs. Example: Durability 30 with a maximum of 120
                            // gives 0.25.
                            _getDurability = () =>
                            {
                                return  (float) fastItem.Durability /
                                       (float)
                                       ( ( Item as IDurabityble ).GetDurability() );
                            };
                            _isDurable = true;
                        }
                        else
                        {
                            _isDurable = false;
                        }

                        // Only the quick-use slot shows a real stack count; the other kinds pass
                        // 1, which SetCount shows as blank text.
                        SetCount(fastItem.Count);
                        SetImage(Item.LoadIcon());
                        _touchHandler.Configure(this, Item);
                        _isEmpty = false;
                    }
                    break;
                }
                    
                // Every remaining kind (boots, helm, pants, shirt) is handled as armor.
                default:
                {
                    GameItemsStack armorStack = _equipmentModule.GetInfo().GetEquip(_type);
                    if (!armorStack.IsEmpty())
                    {
                        _isDurable = true;
                        Item = armorStack.Item;
                        SetCount(1);
                        SetImage(Item.LoadIcon());
                        // Unlike the quick-use lambda, this one fetches the stack again on every
                        // call and returns 0 once the slot has been emptied.
                        _getDurability = () =>
                        {
                            GameItemsStack stack = _equipmentModule.GetInfo().GetEquip(_type);
                            if (!stack.IsEmpty())
                            {
                                return (float)stack.Durability / (float)((stack.Item as IDurabityble).GetDurability());
                            }

                            return 0f;
                        };
                        _durabilityGo.SetActive(true);
                        _touchHandler.Configure(this, Item);
                        _isEmpty = false;
                    }
                    break;
                }
                    
            }

            // Handlers are attached only when the slot holds an item, so an empty slot cannot
            // start a drag or take clicks.
            if (!_isEmpty){
                if (GetEquipTypeOfSlot() == EquipType.fastslot){
                    Debug.Log("Set not empty");
                }

                _touchHandler.CustomProxyTransfrom = SingletonMonoBehaviour<SimpleUI>.Instance.transform;
                _touchHandler.DragStartedEvent += DeselectInventory;
                _touchHandler.DragEndHitted += TryRecieve;
                _touchHandler.DoubleClickEvent += ProceedDoubleClick;
                _touchHandler.OneClickEvent += ProceedOneClick;
                _touchHandler.DragStartedEvent += ColoriseIfCan;
                _touchHandler.DragEndedEvent += UnColorise;
                _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }
        }

        private void UnColorise(IGameItemReciever item)
        {
            // Runs when a drag ends and clears every selection and highlight in the inventory
            // view.
            _inventoryView.DeselectAll(false);
        }


        private void ColoriseIfCan(IGameItemReciever sende, GameItem item)
        {
            EquipType type = GetEquipTypeOfSlot();
            // Only the quick-use and weapon slots ask the view to highlight valid targets while
            // their item is dragged.
            if (type == EquipType.fastslot || type == EquipType.weapon)
            {
                _inventoryView.ColoriseRecievers(sende);
            }
        }

        private void ProceedOneClick(IGameItemReciever sender, GameItem item)
        {
            // A second click on the same, still selected sender turns off selection, so the
            // pointer-up that follows clears _sender instead of selecting again.
            _canSelect = !ReferenceEquals(_sender, sender) || !_setSelectedImage.enabled;
            _sender = sender;
            _inventoryView.DeselectAll(false);

            PlayGUISound();
        }

        private void ProceedOneClickPointerUp(IGameItemReciever sender, GameItem item)
        {
            // Example: the first click has _sender null, so _canSelect is true and the sender gets
            // selected. A second click on the same sender while it is still highlighted gives
            // false, so _sender is cleared. The third click then selects again.
            if (_canSelect)
            {
                _inventoryView.SetSelected(sender);
            }
            else
            {
                _sender = null;
            }
        }

        private void ProceedDoubleClick(IGameItemReciever sender, GameItem item)
        {
            // Expects the sender to be an EquipmentSlot. A double-click on a bag slot does
            // nothing.
            EquipmentSlot slot = sender as EquipmentSlot;
            if (slot._type == EquipType.bag)
                return;

            int index = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>().GetFreeStackIndex();
            // GetFreeStackIndex returns -1 when no free stack exists, and then nothing is moved.
            // Otherwise each equip call gets storage id 0 and that free index.
            if (index != -1)
            {
                if (slot._type == EquipType.weapon)
                {
                    _equipmentModule.EquipWeapon(0, index);
                }
                else if (slot._type == EquipType.fastslot)
                {
                    _equipmentModule.EquipFastUsageSlot(0, index);
                }
                else
                {
                    _equipmentModule.EquipArmor(0, index, slot._type);
                }
            }
        }

        private void TryRecieve(GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
        {
            // Called when a drag ends over a receiver. The receiver itself decides whether the
            // drop is allowed and how the item moves.
            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }

        private void DeselectInventory(IGameItemReciever sende, GameItem item)
        {
            SingletonMonoBehaviour<SimpleUI>.Instance.Get<InventoryView>().DeselectAll(false);
        }

        public void SetEmpty()
        {
            if (GetEquipTypeOfSlot() == EquipType.fastslot){
                Debug.Log("Set empty");
            }

            Item = null;
            _isEmpty = true;
            _isDurable = false;
            // SetCount(1) below blanks the count text, and the placeholder image replaces the
            // icon.
            _durabilityGo.gameObject.SetActive(false);
            _icon.enabled = false;
            _defaultImage.enabled = true;
            ClearEvents();
            SetCount(1);
        }

        private GameItemsStack GetStack()
        {
            return _storageStack;
        }

        public GameItemsStack GetStorageStack()
        {
            return _storageStack;
        }

        public void SetCount(int count)
        {
            _countOfItem = count;
            // Example: 5 shows "5" and 0 shows "0", but 1 shows nothing.
            _count.text = count != 1 ? count.ToString() : string.Empty;
        }

        void Update()
        {
            if (_durabilityGo.activeSelf && _getDurability != null && _isDurable)
            {
                float fill = _getDurability();
                // Above 0.5 is green, 0.25 up to 0.5 is yellow, and below 0.25 is red. Example:
                // 0.6 is green, 0.5 is yellow, 0.2 is red.
                Color color = fill > 0.5f ? RaftColors.Green : ( fill >= 0.25f ? RaftColors.Yellow : RaftColors.Red );
                _durabilityImage.color = color;
                _durabilityImage.fillAmount = fill;
            }
        }

        public void SetImage(Sprite sprite)
        {
            // Swaps the placeholder for the real icon; SetEmpty does the reverse.
            _defaultImage.enabled = false;
            _icon.enabled = true;
            _icon.sprite = sprite;
        }

        public bool CanRecieve(IGameItemReciever sender)
        {
            // Dropping a slot on itself is always refused.
            if (ReferenceEquals(sender, this))
                return false;

            EquipmentSlot slot = sender as EquipmentSlot;
            if (slot != null)
            {
                // The weapon slot takes from the quick-use slot when that slot is empty or holds a
                // tool.
                if (GetEquipTypeOfSlot() == EquipType.weapon && slot.GetEquipTypeOfSlot() == EquipType.fastslot)
                {
                    if (slot.Item == null || slot.Item is ToolsGameItem)
                    {
                        return true;
                    }
                }

                // An empty quick-use slot takes from the weapon slot. In every other case it
                // takes only when this slot holds a tool and the sender is the weapon slot.
                if (!(GetEquipTypeOfSlot() == EquipType.fastslot && Item == null))
                    return Item is ToolsGameItem && slot.GetEquipTypeOfSlot() == EquipType.weapon;
                return slot.GetEquipTypeOfSlot() == EquipType.weapon;
            }

            // Apart from equipment slots, only inventory elements may drop here; any other sender
            // is refused.
            if ((sender as InventoryElement) == null)
                return false;

            var item = sender.GetCurrentItem();

            // Null for anything that is not an ArmorDef, so the four armor cases also reject
            // non-armor items.
            var inventoryArmoreSlotStack = item as ArmorDef;

            switch (_type)
            {
                case EquipType.boots:
                    return inventoryArmoreSlotStack != null && inventoryArmoreSlotStack.Type == EquipType.boots;
                case EquipType.helm:
                    return inventoryArmoreSlotStack != null && inventoryArmoreSlotStack.Type == EquipType.helm;
                case EquipType.pants:
                    return inventoryArmoreSlotStack != null && inventoryArmoreSlotStack.Type == EquipType.pants;
                case EquipType.shirt:
                    return inventoryArmoreSlotStack != null && inventoryArmoreSlotStack.Type == EquipType.shirt;
                case EquipType.weapon:
                    // The item checked is the sender's touch-handler item, as returned by
                    // GetCurrentItem.
                    return sender.GetCurrentItem() is ToolsGameItem;
                case EquipType.fastslot:
                    return sender.GetCurrentItem() is ToolsGameItem || sender.GetCurrentItem() is Consumables;
                case EquipType.bag:
                    return sender.GetCurrentItem() is BagDef;
            }

            // Reached only when _type is none of the kinds listed above.
            return false;
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            // Any drop from another equipment slot turns into UseFastUsageSlot, whichever slot it
            // came from. That path makes no direct rebuild.
            if (sender as EquipmentSlot != null)
            {
                _equipmentModule.UseFastUsageSlot();
            }
            else
            {
                var slot = sender as InventoryElement;
                // The inventory element's storage id and stack index tell the module where the
                // item comes from.
                switch (_type)
                {
                    case EquipType.weapon:
                        _equipmentModule.EquipWeapon(slot.StorageIndex, slot.IndexOfStack);
                        break;

                    case EquipType.bag:
                        {
                            _equipmentModule.EquipBug(slot.StorageIndex, slot.IndexOfStack);
                            break;
                        }

                    case EquipType.fastslot:
                    {
                        _equipmentModule.EquipFastUsageSlot(slot.StorageIndex, slot.IndexOfStack);
                        break;
                    }
                    default:
                        _equipmentModule.EquipArmor(slot.StorageIndex, slot.IndexOfStack, _type);
                        break;
                }

                // The slot is rebuilt right away rather than waiting for a change event.
                ConfigureByModule();
            }
        }

        public void SetSelected(bool value)
        {
            _setSelectedImage.enabled = value;
        }

        public void HideForDrag(bool val)
        {
            // Only a durable item has a bar to hide while it is being dragged.
            if (_isDurable){
                _durabilityGo.SetActive(!val);
            }
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        public GameItem GetCurrentItem()
        {
            // Reads the touch handler's item rather than this slot's Item property.
            return GetTouchHandler().Item;
        }

        public void ClearEvents()
        {
            _touchHandler.ClearEvents();
        }

        public int GetCount()
        {
            return _countOfItem;
        }

        private void PlayGUISound()
        {
            // Played only from ProceedOneClick.
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }
    }
}
