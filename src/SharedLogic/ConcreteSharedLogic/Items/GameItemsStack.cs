/*
 * Holds one inventory slot's stack: the item stored as a hash of its id, a count, a durability and
 * how many units were collected, serialized with MessagePack under keys 0 to 3. Stacks are built
 * through Create and changed through the explicit IGameItemStackInternal members. Add repeats Push
 * until the requested count is reached or the stack is full, and RemoveCount repeats RemoveOne,
 * which clears the whole stack once the count reaches zero. Durability keeps an unserialized byte
 * shadow that is compared with the serialized value on every read and write, and
 * OnAfterDeserialize rebuilds that shadow after loading.
 */
using MessagePack;
using System;
using ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.Items {

    [MessagePackObject]
    public class GameItemsStack : IGameItemStackInternal, IMessagePackSerializationCallbackReceiver
    {

        /// <summary>
        /// Hash of the item id; 0 marks an empty stack, and ItemId maps it back through
        /// Definitions.ItemsHashMap.
        /// </summary>
        [Key(0)]
        public int ItemHash;
        [Key(1)]
        public SafeByte SafeCount = new();
        /// <summary>
        /// Serialized durability; when it differs from _safeDurability, the Durability accessors
        /// call CryptoData.OnCheatDetect.
        /// </summary>
        [Key(2)]
        public int DurabilityValue;
        [Key(3)]
        public byte CollectedCount { get; set; }
        [IgnoreMember]
        private SafeByte _safeDurability = new();
        [IgnoreMember] 
        string IGameItemStackInternal.ItemId { get => ItemId; set => ItemId = value; }
        [IgnoreMember] 
        byte IGameItemStackInternal.Count { get => Count; set => Count = value; }
        [IgnoreMember] 
        int IGameItemStackInternal.Durability { get => Durability; set => Durability = value; }
        [IgnoreMember]
        byte IGameItemStackInternal.CollectedCount { get => CollectedCount; set => CollectedCount = value; }
        [IgnoreMember] 
        GameItem IGameItemStackInternal.Item { get => Item; set => Item = value; }
        /// <summary>
        /// Lazily resolved definition cache; Clear resets it, so the next Item read looks the
        /// definition up again.
        /// </summary>
        [IgnoreMember]
        private GameItem _item;

        [IgnoreMember]
        internal string ItemId
        {
            get { return ItemHash == 0 ? null : Definitions.ItemsHashMap[ItemHash]; }
            private set => ItemHash = value == null ? 0 : HashHelper.ComputeHash(value);
        }

        [IgnoreMember]
        public byte Count
        {
            get => SafeCount.Value;
            private set => SafeCount.Value = value;
        }

        [IgnoreMember]
        public int Durability
        {
            get 
            {
                if (_safeDurability.Value != DurabilityValue)
                {
                    CryptoData.OnCheatDetect();
                }
                return DurabilityValue;
            }
            set
            {
                if (_safeDurability.Value != DurabilityValue)
                {
                    CryptoData.OnCheatDetect();
                }

                // Clamped to 0..255 so the value fits the byte shadow; for example 300 is stored
                // as 255 and -5 as 0.
                if (value > 255)
                {
                    value = 255;
                }
                else if (value < 0)
                {
                    value = 0;
                }
                _safeDurability.Value = (byte)value;
                DurabilityValue = value;
            }
        }

        [IgnoreMember]
        public GameItem Item
        {
            get => _item ?? (_item = Definitions.Get<GameItem>(ItemId));
            private set => _item = value;
        }

        public static GameItemsStack Create(GameItem item, byte startSize)
        {
            var res = new GameItemsStack();
            res.ItemId = item.Id;
            res.Count = startSize;
            res.Item = item;
            // Durable items must start as a single unit; startSize 0 or 1 is accepted, 2 or more
            // throws.
            if (item is IDurabityble durability)
            {
                if (startSize > 1)
                {
                    throw new Exception("durability stack must be 1");
                }
                res.Durability = ((IDurabityble)item).GetDurability();
            }
            return res;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(ItemId) || Count <= 0;
        }

        public bool IsFilled()
        {
            return Count >= Item.StackSize;
        }

        void IGameItemStackInternal.Add(byte count, byte collectedCount)
        {
            // Count before adding; the loop ends when the difference equals the requested count or
            // Push fails on a full stack. For example Count 3 with Add(2, 1) pushes one collected
            // unit (4) and then one plain unit (5).
            var countDif = Count;
            while (Count - countDif != count)
            {
                // The short-circuit decrements collectedCount only while it is positive, so the
                // first collectedCount pushes are marked collected.
                if (!((IGameItemStackInternal)this).Push(collectedCount > 0 && collectedCount-- > 0))
                {
                    break;
                }
            }
        }

        bool IGameItemStackInternal.Push(bool collected)
        {
            if (IsFilled()) return false;
            Count++;
            if (collected)
            {
                CollectedCount++;
            }
            return true;
        }

        void IGameItemStackInternal.RemoveOne()
        {
            Count--;
            // Collected units are removed first, as long as any remain.
            if (CollectedCount > 0)
                CollectedCount--;
            // Reaching zero also clears the id, item cache and durability, so IsEmpty then reports
            // true.
            if (Count <= 0)
            {
                ((IGameItemStackInternal)this).Clear();
            }
        }

        void IGameItemStackInternal.Clear()
        {
            ItemId = null;
            Item = null;
            // Assigned through the setter so the shadow byte is updated together with
            // DurabilityValue.
            Durability = 0;
            Count = 0;
            CollectedCount = 0;
        }

        void IGameItemStackInternal.RemoveCount(byte count)
        {
            // Checked up front so the repeated RemoveOne calls never take the count below zero.
            if (Count < count) throw new ArgumentOutOfRangeException("count");
            while (count-- > 0)
                ((IGameItemStackInternal)this).RemoveOne();
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // The shadow is not serialized, so it is recreated from the loaded DurabilityValue,
            // clamped as in the setter; otherwise the next Durability access would compare against
            // a fresh SafeByte.
            _safeDurability = new SafeByte();
            if(DurabilityValue >= byte.MaxValue)
            {
                DurabilityValue = byte.MaxValue;
            }
            else if (DurabilityValue < 0)
            {
                DurabilityValue = 0;
            }
            _safeDurability.Value = (byte)DurabilityValue;
        }
    }
}
