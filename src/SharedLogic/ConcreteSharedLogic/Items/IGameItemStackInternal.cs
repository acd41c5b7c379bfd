using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.Items {
    /// <summary>
    /// The writable side of a GameItemsStack, used only by the storages that own it.
    /// </summary>
    internal interface IGameItemStackInternal {
        string ItemId { get; set; }
        byte Count { get; set; }
        int Durability { get; set; }
        byte CollectedCount { get; set; }
        GameItem Item { get; set; }

        void Add(byte count, byte collectedCount);
        bool Push(bool collected);
        void RemoveOne();
        void Clear();
        void RemoveCount(byte count);
    }
}
