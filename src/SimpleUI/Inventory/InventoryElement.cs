/*
 * A grid cell for one stack of an inventory storage. SetStorage binds it to the stack, its index
 * and its storage, then shows either the active or the inactive look, with icon, count and a
 * durability bar computed once from the stack. As a drop target it takes other inventory elements,
 * equipment slots and fabrique slots. RecieveGameItem turns each of these into a storage swap, an
 * EquipmentModule call or a StoragesModule call. It has no Update, so the durability shown is the
 * value from the last SetStorage.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory.Fabriques;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class InventoryElement : MonoBehaviour, IGameItemReciever, IStoragableSlot
    {
        #region SerializeFiled

        [SerializeField]
        public Image _icon;

        [SerializeField]
        Text _count;

        [SerializeField]
        Image _durabilityImage;

        [SerializeField]
        Image _setSelectedImage;

        [SerializeField]
        GameObject _durabilityGo;

        [SerializeField]
        GameObject _activeState;

        [SerializeField]
        GameObject _inActiveState;

        #endregion

        [SerializeField]
        UIGameItemTouchHandler _touchHandler;

        /// <summary>
        /// The Image on the active-state object while the cell holds an item; null when it is
        /// empty.
        /// </summary>
        private Image _stateImage;

        private bool _isDurable;

        private int _countOfItem;

        #region Properties

        public GameItemsStack StorageStack
        {
            get;
            private set;
        }

        public int StorageIndex
        {
            get { return Storage.StorageId; }
        }

        public int IndexOfStack { get; private set; }

        public IInventoryStorage Storage{ get; private set; }

        public GameItem Item { get; private set; }

        public bool IsEmpty
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Must run before CanRecieve or RecieveGameItem, since both read StorageStack and Storage.
        /// </summary>
        public void SetStorage(GameItemsStack stack, int index, IInventoryStorage storage)
        {
            StorageStack = stack;
            Storage = storage;
            IndexOfStack = index;
            // A null ItemId marks an empty stack and selects the inactive visuals below.
            if (stack.ItemId != null)
            {
                _inActiveState.gameObject.SetActive(false);
                _activeState.gameObject.SetActive(true);
                _stateImage = _activeState.GetComponent<Image>();
                // The item definition is looked up from the stack's ItemId.
                Item = Definitions.Get<GameItem>(stack.ItemId);

                _icon.sprite = Item.LoadIcon();
                SetCount(stack.Count);

                _isDurable = Item is IDurabityble;
                if (_isDurable)
                {
                    _durabilityGo.SetActive(true);
                    // Example: Durability 45 out of 90 gives 0.5. That is not above 0.5, so the
                    // bar turns yellow at half fill.
                    float fill = (float)stack.Durability / (float)((Item as IDurabityble).GetDurability());
                    Color color = fill > 0.5f ? RaftColors.Green : (fill >= 0.25f ? RaftColors.Yellow : RaftColors.Red);
                    _durabilityImage.color = color;
                    _durabilityImage.fillAmount = fill;
                }
                else
                {
                    _durabilityGo.SetActive(false);
                }

                IsEmpty = false;
            }
            else
            {
                _inActiveState.gameObject.SetActive(true);
                _activeState.gameObject.SetActive(false);
                _stateImage = null;
                IsEmpty = true;
            }
        }

        /// <summary>
        /// Unlike the empty branch of SetStorage, this also clears the touch handler's events. The
        /// stored stack, storage and index stay as they were.
        /// </summary>
        public void SetEmpty()
        {
            _inActiveState.gameObject.SetActive(true);
            _activeState.gameObject.SetActive(false);
            _stateImage = null;
            ClearEvents();
            IsEmpty = true;
        }

        private GameItemsStack GetStack()
        {
            return StorageStack;
        }

        public GameItemsStack GetStorageStack()
        {
            return StorageStack;
        }

        public void SetCount(int count)
        {
            _countOfItem = count;
            // The count is hidden only for a single item that cannot stack. Example: 1 of an item
            // with StackSize 20 still shows "1".
            if (count == 1 && Item != null && Item.StackSize == 1){
                _count.text = string.Empty;
            }
            else{
                _count.text = IntToStringCacher.GetString(count);
            }
        }

        public void SetImage(Sprite sprite)
        {
            _icon.sprite = sprite;
        }

        public bool CanRecieve(IGameItemReciever sender)
        {
            if (sender as InventoryElement != null)
            {
                // Any inventory element is accepted, this cell included; RecieveGameItem then
                // ignores a drop onto itself.
                return true;
            }

            if (sender as EquipmentSlot != null)
            {
                // An empty cell always accepts from an equipment slot. A full one asks that slot
                // whether it would accept this cell's item, since the two items trade places.
                if (StorageStack.IsEmpty())
                    return true;

                return sender.CanRecieve(this);
            }

            FabriqueSlot fst = sender as FabriqueSlot;
            if (fst != null)
            {
                // A fabrique slot may drop only into an empty cell or onto a stack with the same
                // ItemId.
                if (StorageStack.IsEmpty() || StorageStack.ItemId == fst.ItemId)
                {
                    return true;
                }
            }

            
            return false;
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            var slot = sender as InventoryElement;
            if (slot != null)
            {
                if (slot != this)
                {
                    // This storage's Swap uses both storage ids, so the move works across
                    // different storages.
                    Storage.Swap(slot.Storage, slot.IndexOfStack, Storage, IndexOfStack);
                }
            }
            else
            {
                EquipmentSlot eslot = sender as EquipmentSlot;
                if (eslot != null)
                    switch (eslot.GetEquipTypeOfSlot())
                    {
                        case EquipType.weapon:
                            {
                                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipWeapon(Storage.StorageId, IndexOfStack);
                                break;
                            }

                        case EquipType.fastslot:
                        {
                            // The quick-use slot uses a swap call rather than an equip call.
                            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().SwapFastUsageSlot(Storage.StorageId, IndexOfStack);
                            break;
                        }

                        case EquipType.bag:
                            {
                                List<GameItemsStack> elems = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>().GetBagElements();
                                // The flag stays true only if every stack from GetBagElements is
                                // empty, or if the list is empty. Only then does EquipBug run.
                                bool bagAlreadyEquiped = true;
                                for (int i = 0; i < elems.Count; i++)
                                {
                                    if (!elems[i].IsEmpty())
                                    {
                                        bagAlreadyEquiped = false;
                                        break;
                                    }
                                }
                                if(bagAlreadyEquiped)
                                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipBug(Storage.StorageId, IndexOfStack);
                            break;
                            }
                        default:
                            // Armor kinds pass the slot's own type so the module knows which piece
                            // to equip.
                            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipArmor(Storage.StorageId, IndexOfStack, eslot.GetEquipTypeOfSlot());
                            break;
                    }

                // This check runs only when the sender is not an inventory element. A fabrique
                // slot fails the equipment cast above, so it reaches this swap.
                FabriqueSlot fs = sender as FabriqueSlot;
                if (fs != null)
                {
                    // Arguments are the from-storage, then the to-storage, then the from-index,
                    // then the to-index.
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>().Swap(fs.StorageIndex, StorageIndex, fs.IndexOfStack, IndexOfStack);
                }
            }
        }

        public void SetSelected(bool value)
        {
            _setSelectedImage.enabled = value;
        }

        public bool GetSelected()
        {
            return _setSelectedImage.enabled;
        }

        public void HideForDrag(bool val)
        {
            if (_isDurable){
                // Only durable items have a bar to hide during a drag.
                _durabilityGo.SetActive(!val);
            }
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        public GameItem GetCurrentItem()
        {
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
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }
    }
}
