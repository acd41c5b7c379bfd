/*
 * Manages the player's item storage as ten fixed pocket slots followed by slots granted by an
 * equipped bag. AfterSetState reattaches item definitions to stored stacks and pads the stack
 * list. It also wires storage callbacks to the module's actions and the event manager, subscribes
 * to bag changes and sizes the storage for the current bag. OnBugChange grows or trims the stack
 * list when the bag changes. Add stores items, records statistics for the uncollected part and
 * equips a bag automatically when none is worn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.src.Modules
{
    public class PlayerInventoryModule : ModuleBase<PlayInventoryInfo>, IStorage
    {
        public const int PlayerInventoryId = 0;

        /// <summary>
        /// Slot indexes below this value are the pocket; bag slots start at this index.
        /// </summary>
        public const int PocketSize = 10;
        /// <summary>
        /// Raised when the storage reports a change, through the handler hooked in AfterSetState,
        /// or when InvokeChange is called.
        /// </summary>
        public Action OnStorageChange = () => {};
        public Action<string, int> OnItemAdd = (a,b) => {};

        private EquipmentModule _equipModule;
        private StoragesModule _storageSmnodule;
        private StoragesModule StoragesModule => _storageSmnodule ?? (_storageSmnodule = SharedLogic.Get<StoragesModule>());

        public PlayerInventoryModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
           
        }

        private void BugChangedHandler(BugChangeEvent eventData)
        {
            OnBugChange();
        }

        /// <summary>
        /// Reads the equipped bag, resizes the storage to PocketSize or to PocketSize plus the bag
        /// capacity, then notifies listeners.
        /// </summary>
        public void OnBugChange()
        {
            var bug = _equipModule.GetInfo().GetEquip(EquipType.bag);

            if (bug.IsEmpty())
            {
                if (State.Items.MaxCapacity == PocketSize)
                    return;

                for (int i = PocketSize; i < State.Items.MaxCapacity; i++)
                {
                    // Drops every stack from index PocketSize on, so items in bag slots go away
                    // with the bag.
                    State.Items.Stacks.RemoveRange(PocketSize, State.Items.Stacks.Count - PocketSize);
                }
                State.Items.Resize(PocketSize);
            }
            else
            {
                // A bag of capacity 8 gives MaxCapacity 18, and empty stacks are appended until
                // the list holds 18.
                State.Items.Resize(((BagDef) bug.Item).Capacity + PocketSize);
                while (State.Items.Stacks.Count < State.Items.MaxCapacity)
                    State.Items.Stacks.Add(new GameItemsStack());
            }

            State.Items.OnStorageChange();
        }

        /// <summary>
        /// GetRange copies the first ten entries into a new list, but the stack objects themselves
        /// are shared.
        /// </summary>
        public List<GameItemsStack> GetPocketElements()
        {
            return State.Items.Stacks.GetRange(0,PocketSize);
        }
        
        /// <summary>
        /// Returns the storage's own list, so changes made through it alter the inventory directly.
        /// </summary>
        public List<GameItemsStack> GetAllElements()
        {
            return State.Items.Stacks;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void SetAt(int index, string item, byte count, byte collectedCount, int durability = 0)
        {
            if (Definitions.Get<GameItem>(item).StackSize < count)
                throw new ArgumentOutOfRangeException("item");
            
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException("collectedCount");
            
            if (count - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, count - collectedCount);
            
            State.Items.SetAt(index, item, count, count, durability);
        }
        
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public GameItemsStack GetAt(int index)
        {
            return State.Items.GetAt(index);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetBugSize()
        {
            return GetBagElements()?.Count ?? 0;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public List<GameItemsStack> GetBagElements()
        {
            if (_equipModule.GetInfo().GetEquip(EquipType.bag).IsEmpty())
                return null;

            //костыль, который работает в сетевом режиме из-за того что пере инициализация у нас идёт позже
            if (State.Items.Stacks.Count == PocketSize)
                OnBugChange();
            
            return State.Items.Stacks.GetRange(PocketSize,State.Items.MaxCapacity-PocketSize);;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public bool CanRemoveBug()
        {
            return GetBagElements()?.All(c => c.IsEmpty()) ?? true;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void RemoveAt(int index, bool silence = false)
        {
            State.Items.RemoveAt(index, silence);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void RemoveOneAt(int index)
        {
            State.Items.RemoveOneAt(index);
        }
        
        [SharedLogicCommand]
        public int Add(string item, int count, int collectedCount = 0, float durabilityMult = 1f)
        {
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException("collectedCount");
            
            var realAdded = State.Items.Add(item, count, count, durabilityMult);
            
            // Adding 5 with collectedCount 2 when only 4 fit records a statistic of 2.
            if (realAdded - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, realAdded - collectedCount);
            
            var def = Definitions.Get<GameItem>(item);
            var eqipState = SharedLogic.Get<EquipmentModule>().GetInfo();

            // Picking up a bag while none is equipped uses it at once, taking the first slot that
            // holds that id.
            if (realAdded > 0 && def.GetType() == typeof(BagDef) &&
                eqipState.GetEquip(EquipType.bag).IsEmpty())
                SharedLogic.Get<ItemsUsingModule>().UseItem(0, GetIndexOf(item));
            
            return realAdded;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void AddListener(Action action)
        {
            OnStorageChange += action;
        }
        
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void RemoveListener(Action action)
        {
            OnStorageChange -= action;
        }
        
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void InvokeChange()
        {
            OnStorageChange();
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStacksCount()
        {
            return State.Items.GetFreeStacksCount();
        }

        /// <summary>
        /// Restores runtime links after a state is loaded: item definitions by ItemId, a full stack
        /// list, callbacks and bag sizing.
        /// </summary>
        protected override void AfterSetState()
        {
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                var item = State.Items.Stacks[i];

                if (item.IsEmpty()) continue;

                ((IGameItemStackInternal) item).Item = Definitions.Get<GameItem>(item.ItemId);
            }

            // Pads with empty stacks so every index below MaxCapacity exists.
            while (State.Items.Stacks.Count < State.Items.MaxCapacity)
            {
                State.Items.Stacks.Add(new GameItemsStack());
            }

            _equipModule = SharedLogic.Get<EquipmentModule>();
            SharedLogic.EventManager.SubscribeTo<BugChangeEvent>(BugChangedHandler);
            // Forwards storage changes and add and remove callbacks to the module's action and, as
            // PlayerInventory events, to the event manager.
            State.Items.OnStorageChange += () =>
            {
                OnStorageChange();
            };
            
            State.Items.OnItemRemoved += (i,c) =>
            {
                SharedLogic.EventManager.PushEvent(new PlayerInventoryItemRemovedEvent(i,c));
            };
            State.Items.OnItemAdd += (i,c) =>
            {
                SharedLogic.EventManager.PushEvent(new PlayerInventoryItemAddEvent(i,c));
            };
            
            // Must follow the _equipModule assignment, because OnBugChange reads that field.
            OnBugChange();

            // Runs after bag sizing, so every stack, padded ones included, starts with
            // CollectedCount equal to Count.
            for (var index = 0; index < State.Items.Stacks.Count; index++)
            {
                var c = State.Items.Stacks[index];
                ((IGameItemStackInternal) c).CollectedCount = c.Count;
            }
        }
        
        /// <summary>
        /// A fresh inventory has only the ten pocket slots.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new PlayInventoryInfo()
            {
                Items = GameItemStorage.CreateByCapacity(PocketSize),
            };
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void Separate(int index)
        {
            State.Items.Separate(index);
        }
        
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void Remove(string id, int count)
        {
            State.Items.Remove(id, count);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetMaxCapacity()
        {
            return State.Items.MaxCapacity;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int Count(string id)
        {
            return State.Items.Count(id);
        }

        /// <summary>
        /// Linear scan that returns the first stack index holding id, or -1 when none does.
        /// </summary>
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetIndexOf(string id)
        {
            var index = -1;
            for (int i = 0; i < State.Items.Stacks.Count; i++)
            {
                if (State.Items.Stacks[i].ItemId == id)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int FreeCountFor(string id)
        {
            return State.Items.FreeCountFor(id);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStackIndex()
        {
            return State.Items.GetFreeStackIndex();
        }

        /// <summary>
        /// True if any non-empty stack of itemId holds at most productValue: stacks of 7 and 3 with
        /// productValue 4 give true.
        /// </summary>
        public bool AnyStackLessOrEqual(string itemId, int productValue)
        {
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                var item = State.Items.Stacks[i];
                if (item.IsEmpty())
                    continue;

                if (item.ItemId != itemId)
                    continue;

                if (item.Count <= productValue)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// MessagePack layout with explicit keys 0 and 1. Both counts are bytes, so each ranges from 0
    /// to 255.
    /// </summary>
    [MessagePackObject(false)]
    public class TradeIteInfo
    {
        [Key(0)]
        public byte Needed;
        
        [Key(1)]
        public byte Added;
    }

    /// <summary>
    /// Nested map of int keys to per-entry trade progress, serialized under key 0.
    /// </summary>
    [MessagePackObject(false)]
    public class TradeStateModule
    {
        [Key(0)]
        public Dictionary<int, Dictionary<int,TradeIteInfo>> Trades;
    }

    /// <summary>
    /// Payload pushed through the event manager when the storage reports an addition. Its setters
    /// are private, so only the constructor fills it.
    /// </summary>
    public struct PlayerInventoryItemAddEvent
    {
        public string ID { get; private set; }
        public int Count { get; private set; }

        public PlayerInventoryItemAddEvent(string id, int count)
        {
            ID = id;
            Count = count;
        }
    }

    /// <summary>
    /// Matching payload for removals.
    /// </summary>
    public struct PlayerInventoryItemRemovedEvent
    {
        public string ID { get; private set; }
        public int Count { get; private set; }

        public PlayerInventoryItemRemovedEvent(string id, int count)
        {
            ID = id;
            Count = count;
        }
    }
}
