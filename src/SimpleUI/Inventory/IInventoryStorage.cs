/*
 * What the inventory UI needs from one storage: its id and offset, its stacks, Swap between
 * storages, removal, splitting with Separate, and an OnUpdate callback.
 */
using System;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SimpleUI.Inventory
{
    public interface IInventoryStorage
    {
        Action OnUpdate { get; set; }
        int ElementsOffset { get; }
        int StorageId { get; }
        int GetStorageStacksCount();
        List<GameItemsStack> GetAllStorageStacksItems();
        void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex);
        void RemoveAt(int index);
        int GetFreeStacksCount();
        void Separate(int index);
    }
}
