using System;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.Items {
    /// <summary>
    /// A storage of item stacks that StoragesModule reaches by id: 0 is the player inventory, 1
    /// the equipment, the rest are GameItemStorage instances.
    /// </summary>
    public interface IStorage {
        void SetAt(int index, string item, byte count, byte collectedCount, int durability);
        int Count(string id);
        List<GameItemsStack> GetAllElements();
        GameItemsStack GetAt(int index);
        void RemoveAt(int index, bool silence);
        void RemoveOneAt(int index);
        int GetFreeStacksCount();
        int Add(string item, int count, int collectedCount, float durabilityMult);
        void AddListener(Action action);
        void RemoveListener(Action action);
        void InvokeChange();
        void Separate(int index);
        void Remove(string id, int count);
        int GetMaxCapacity();
        int GetFreeStackIndex();
        int FreeCountFor(string id);
    }
}
