/*
 * Wraps one StoragesModule storage, named by StorageId, as an IInventoryStorage. Reads go to the
 * module, or to an optional element-list function. Swap, remove and separate are passed on to the
 * module with the storage ids. The constructor subscribes to the module's change notices for this
 * id through a delegate that holds only a weak reference, and the finalizer unsubscribes that same
 * delegate. Views set OnUpdate to hear about changes.
 */
using System;
using System.Collections.Generic;

using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SimpleUI.Inventory
{
    public class InventoryStorage : IInventoryStorage
    {
        public Action OnUpdate { get; set; }

        public int ElementsOffset { get; }

        public int StorageId { get; }

        /// <summary>
        /// When set, this list source is used instead of the module's elements for the stored id.
        /// </summary>
        private Func<List<GameItemsStack>> _getElements;

        private StoragesModule _storageModule;

        private Action _onStorageChange;

        public InventoryStorage(int storageId, int elementsOffset = 0, Func<List< GameItemsStack>> getElements = null)
        {
            _storageModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            StorageId = storageId;
            // Starts as an empty action so the change callback can invoke it without a null check.
            OnUpdate = () => { };

            // Through this delegate, the module's subscription holds no strong reference to the
            // wrapper.
            var weakSelf = new WeakReference<InventoryStorage>(this);
            _onStorageChange = () =>
            {
                InventoryStorage self;
                if (weakSelf.TryGetTarget(out self))
                    self.OnUpdate();
            };
            _storageModule.SubscribeToChange(_onStorageChange,
                StorageId );

            // Only stored and exposed here; no method in this class reads it.
            ElementsOffset = elementsOffset;
            _getElements = getElements;
        }

        public int GetStorageStacksCount()
        {
            var array = GetAllStorageStacksItems();
            // A null list counts as 0 stacks.
            if (array != null)
            {
                return array.Count;
            } 

            return 0;
        }

        public List<GameItemsStack> GetAllStorageStacksItems()
        {
            if (_getElements != null)
                return _getElements();
            return _storageModule.GetAllElements(StorageId);
        }

        public void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex)
        {
            // Uses the ids of both storages passed in, not this wrapper's own, so it can be called
            // on either side.
            _storageModule.Swap(from.StorageId, to.StorageId, fromIndex, toIndex);
        }

        public void RemoveAt(int index)
        {
            _storageModule.RemoveAt(StorageId, index, false);
        }

        public int GetFreeStacksCount()
        {
            return _storageModule.GetFreeStacksCount(StorageId);
        }

        public void Separate(int index)
        {
            _storageModule.Separate(StorageId, index);
        }

        ~InventoryStorage()
        {
            // This passes the same delegate that was given in the constructor. A registered storage
            // may have been unregistered since; ids 0 and 1 (the player's inventory, the equipment)
            // never are.
            if (StorageId <= EquipmentModule.EquipModuleStorageIndex || _storageModule.Contains(StorageId))
                _storageModule.UnsubscribeToChange(_onStorageChange, StorageId);
        }
    }
}
