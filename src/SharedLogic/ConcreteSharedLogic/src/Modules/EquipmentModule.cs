/*
 * Keeps the player's equipped items (weapon, armor pieces, bag and a fast-usage slot) in one
 * GameItemStorage, where each slot's index is the numeric EquipType value, and derives movement,
 * armor and attack stats from them. Equip commands move items between another storage and this one
 * through StoragesModule.Swap using storage index 1, then recompute the cached stats, record an
 * Equip statistic and push a change event. Incoming damage, attacks and interactions wear
 * durability, and a worn-out item is removed and reported with SomethingBrokenEvent. The equipment
 * storage is also exposed through IStorage by delegating to State.Equips, with statistic
 * bookkeeping added in SetAt and Add. The cached stat fields hold valid values only after
 * RecalcStats, which AfterSetState and the weapon and armor equip commands call.
 */
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Other modules reach this equipment storage in StoragesModule through
    /// EquipModuleStorageIndex, and reach its slots by casting an EquipType to a byte.
    /// </summary>
    public class EquipmentModule : ModuleBase<EquipmentModuleState>, IStorage
    {
        /// <summary>
        /// Picks which slot loses durability in ProccedDamage.
        /// </summary>
        private System.Random _rnd = new System.Random();

        private bool _cheatSpeed = false;

        public EquipmentModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        /// <summary>
        /// Baseline movement speed. Armor MoveSpeed is added on top of it, and GetPlayerSpeedStat
        /// reports only the difference.
        /// </summary>
        public const int DefaultSpeed = 80;
        public const string EmptyWeapon = "weapon_hand";
        /// <summary>
        /// Storage id passed to StoragesModule.Swap for this module's own storage.
        /// </summary>
        public const int EquipModuleStorageIndex = 1;

        /// <summary>
        /// Cached stats written only by RecalcStats and read through the Get...Stat methods.
        /// </summary>
        private int _speed;
        private float _attack;
        private float _attackSpeed;
        private int _armor;


        /// <summary>
        /// Trim DamageReducer percents of damage for each armor point
        /// </summary>
        public const float DamageReducer = 0.05f;

        /// <summary>
        /// Builds a new array on every access, in enum declaration order. MakeDefaultStateProtected
        /// sizes the storage to its Length, so each value must be a valid slot index.
        /// </summary>
        public EquipType[] EquipKeys => ((EquipType[])Enum.GetValues(typeof(EquipType))).Cast<EquipType>().ToArray();

        /// <summary>
        /// Looked up from Definitions on each access. It stands in for the weapon whenever the
        /// weapon slot is empty.
        /// </summary>
        public static ToolsGameItem DefaultWeapon => Definitions.Get<ToolsGameItem>(EmptyWeapon);

        public EquipmentModuleState GetInfo() => State;

        /// <summary>
        /// Divides the current durability by the definition's maximum. For example, 30 of 120 gives
        /// 0.25. An empty weapon slot reports 1.
        /// </summary>
        public float GetMainWeaponDurabilityNormalized()
        {
            var wpn = State.GetEquip(EquipType.weapon);
            if (wpn.IsEmpty()) return 1;
            return wpn.Durability / ((float)((ToolsGameItem)wpn.Item).Durability);
        }

        /// <summary>
        /// Because GetPlayerSpeedStat excludes the baseline, this measures only the armor bonus. A
        /// +8 bonus gives 8 / 80 = 0.1, and no armor gives 0.
        /// </summary>
        public float NormalizedSpeed()
        {
            var maxSpeed = 80f;
            return GetPlayerSpeedStat() / maxSpeed;
        }

        [SharedLogicCommand]
        internal void EquipWeapon(int inventorySource, int slotIndex)
        {
            // The source item is read before the swap, so the statistic is recorded for the
            // newly equipped weapon.
            var d = SharedLogic.Get<StoragesModule>();
            var item = d.GetAt(inventorySource, slotIndex);
            string equipedItem = !item.IsEmpty() ? item.ItemId : string.Empty;

            // Exchanges the source slot with the weapon slot of storage 1. Stats are recalculated
            // before the event so that listeners read the new attack values.
            d.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte)EquipType.weapon);

            RecalcStats();

            if (equipedItem != string.Empty)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, equipedItem, 1);

            SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
        }

        [SharedLogicCommand]
        internal void EquipArmor(int inventorySource, int slotIndex, EquipType type)
        {
            var d = SharedLogic.Get<StoragesModule>();
            // As in EquipWeapon, the source item is read before the swap, so the statistic names
            // the armor being equipped.
            var item = d.GetAt(inventorySource, slotIndex);

            string equipedItem = !item.IsEmpty() ? item.ItemId : string.Empty;

            d.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte)type);
            RecalcStats();
            if (equipedItem != string.Empty)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, equipedItem, 1);

            SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());
        }

        public void SetCheatingMovement()
        {
        }

 

        /// <summary>
        /// Rebuilds every cached stat from scratch: speed and armor from each ArmorDef in any slot,
        /// attack from the weapon or DefaultWeapon.
        /// </summary>
        public void RecalcStats()
        {
            _speed = DefaultSpeed;
            _attack = 0;
            _attackSpeed = 0;
            _armor = 0;

            foreach (var key in EquipKeys)
            {
                var slot = State.GetEquip(key);
                if (slot.IsEmpty()) continue;

                // Only ArmorDef items contribute. A tool in the weapon or fast slot adds nothing
                // to speed or armor.
                if (slot.Item is ArmorDef equipedArmor)
                {
                    _speed += equipedArmor.MoveSpeed;
                    _armor += equipedArmor.Armor;
                }
            }

            var weapon = GetWeaponInfo();
            // Ats is inverted, so an Ats of 0.5 gives an attack speed of 2.
            _attackSpeed = 1 / weapon.Ats;
            _attack = weapon.Damage;
        }

        public ToolsGameItem GetWeaponInfo()
        {
            // An empty weapon slot yields DefaultWeapon, so callers always get a definition to
            // read Damage and Ats from.
            if (State.GetEquip(EquipType.weapon).IsEmpty()) return DefaultWeapon;
            return State.GetEquip(EquipType.weapon).Item as ToolsGameItem;
        }

        [SharedLogicCommand]
        internal void EquipBug(int inventorySource, int slotIndex)
        {
            // From the player inventory, only slots below PocketSize may supply a bag.
            if (slotIndex >= PlayerInventoryModule.PocketSize && inventorySource == PlayerInventoryModule.PlayerInventoryId)
                return;
            var pl = SharedLogic.Get<PlayerInventoryModule>();

            var equip = SharedLogic.Get<StoragesModule>();

            var currBag = equip.GetAt(inventorySource, slotIndex);
            var newBag = Definitions.TryGet<BagDef>(currBag.ItemId);

            // Since && binds tighter than ||, the swap proceeds when no bag is equipped, or when
            // the source item has no BagDef, or when the current bag's contents are all empty and
            // the new bag is larger.
            if (State.GetEquip(EquipType.bag).IsEmpty() || newBag == null ||
                !pl.GetBagElements().Any(c=>!c.IsEmpty()) 
                && (State.GetEquip(EquipType.bag).Item as BagDef).Capacity < newBag.Capacity)
            {
                string equipedItem = !currBag.IsEmpty() ? currBag.ItemId : string.Empty;

                equip.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte)EquipType.bag);
                if (equipedItem != string.Empty)
                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, equipedItem, 1);

                SharedLogic.EventManager.PushEvent(new BugChangeEvent());
            }

        }

        [SharedLogicCommand]
        internal void DeleteSlotitem(EquipType type)
        {
            switch (type)
            {
                case EquipType.bag:
                    {
                        var bagStack = SharedLogic.Get<PlayerInventoryModule>().GetBagElements();
                        // A bag that still holds items is kept, and no event is pushed.
                        if (bagStack.All(c => c.IsEmpty()))
                        {
                            State.Equips.RemoveAt((byte)type);
                            SharedLogic.EventManager.PushEvent(new BugChangeEvent());
                        }
                    }
                    break;
                case EquipType.helm:
                case EquipType.shirt:
                case EquipType.pants:
                case EquipType.boots:
                    State.Equips.RemoveAt((byte)type);
                    SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());
                    break;
                case EquipType.fastslot:
                    State.Equips.RemoveAt((byte)type);
                    SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
                    break;
                case EquipType.weapon:
                    State.Equips.RemoveAt((byte)type);
                    // Only the weapon case recalculates stats here, so attack values fall back to
                    // DefaultWeapon.
                    RecalcStats();
                    SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        internal float ProccedDamage(float damage)
        {
            int currentArmor = 0;
            bool equipedArmor = false;

            foreach (var slotKey in EquipKeys)
            {
                var slot = State.GetEquip(slotKey);
                if (slot.IsEmpty()) continue;
                if (slot.Item is ArmorDef armor)
                {
                    currentArmor += armor.Armor;
                    equipedArmor = true;
                }
            }

            // With no armor equipped, damage passes through unchanged and nothing wears.
            if (!equipedArmor)
                return damage;

            // This equals damage / (1 + 0.05 × armor), so protection grows with diminishing
            // returns. With 10 armor, 30 damage becomes 30 / 1.5 = 20.
            var res = damage * (1 - DamageReducer * currentArmor / (1 + DamageReducer * currentArmor));

            // The cost can be fractional, and the loop runs until it drops to zero or below. For
            // 12 damage the cost starts at 2.4 and falls to 1.4, 0.4 and then -0.6, so three
            // durability points are taken.
            float durabillityCost = damage / 5;
            while (durabillityCost > 0)
            {
                var currSlot = EquipKeys[_rnd.Next(0, EquipKeys.Length)];
                var slot = State.GetEquip(currSlot);

                // Empty or non-armor slots are simply redrawn. The loop can finish because
                // equipedArmor guarantees at least one armor slot.
                if (slot.IsEmpty()) continue;
                
                if (slot.Item is ArmorDef)
                {
                    ((IGameItemStackInternal)slot).Durability--;
                    durabillityCost--;
                }
            }

            // Each broken piece is reported by id before its slot is cleared, and stats are
            // recalculated after each removal.
            foreach (var slotKey in EquipKeys)
            {
                var slot = State.GetEquip(slotKey);
                if (slot.IsEmpty()) continue;
                
                if (slot.Item is ArmorDef && slot.Durability <= 0)
                {
                    var item = slot.ItemId;
                    State.Equips.RemoveAt((byte)slotKey);
                    SharedLogic.EventManager.PushEvent(new SomethingBrokenEvent(item));
                    RecalcStats();
                }
            }

            SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());

            return res;
        }

        [SharedLogicCommand]
        internal void UseFastUsageSlot()
        {
            if (State.GetEquip(EquipType.fastslot).IsEmpty())
            {
                // With both slots empty nothing changes and no event is pushed.
                if (!State.GetEquip(EquipType.weapon).IsEmpty())
                {
                    var d = SharedLogic.Get<StoragesModule>();
                    d.Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte)EquipType.weapon, (byte)EquipType.fastslot);
                    RecalcStats();

                    SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
                    SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
                }
                return;
            }

            var current = State.GetEquip(EquipType.fastslot);

            if(current.Item is ToolsGameItem tool)
            {
                var d = SharedLogic.Get<StoragesModule>();
                d.Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte)EquipType.weapon, (byte)EquipType.fastslot);
                RecalcStats();
                SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
            }
            else if (current.Item is Consumables consumable)
            {
                var brm = SharedLogic.Get<global::ConcreteSharedLogic.Modules.PlayerStatsModule>();
                // The effect is applied before the unit is removed. The stack is cleared once its
                // count reaches zero or below.
                brm.UseConsumableFromFastUsage(current.ItemId);
                ((IGameItemStackInternal)State.GetEquip(EquipType.fastslot)).RemoveOne();
                if (State.GetEquip(EquipType.fastslot).Count <= 0)
                    State.Equips.RemoveAt((byte)EquipType.fastslot);
            }

            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void EquipFastUsageSlot(int inventorySource, int slotIndex)
        {
            var save = SharedLogic.Get<StoragesModule>();
            var check = Definitions.TryGet<GameItem>(save.GetAt(inventorySource, slotIndex).ItemId);
            // The check compares exact types, so subclasses of ToolsGameItem or Consumables are
            // rejected. An id with no GameItem definition passes.
            if (check != null && check.GetType() != typeof(ToolsGameItem) && check.GetType() != typeof(Consumables))
                throw new Exception("try to set incombatible to fast usage slot game item");
            save.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte)EquipType.fastslot);
            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void SwapFastUsageSlot(int inventorySource, int slotIndex)
        {
            var save = SharedLogic.Get<StoragesModule>();
            var check = Definitions.TryGet<GameItem>(save.GetAt(inventorySource, slotIndex).ItemId);
            if (check != null && check.GetType() != typeof(ToolsGameItem) && check.GetType() != typeof(Consumables))
                throw new Exception("try to set incombatible to fast usage slot game item");


            save.Swap(EquipModuleStorageIndex, inventorySource, (byte)EquipType.fastslot, slotIndex);
            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void ProccedAttack()
        {
            if (!State.GetEquip(EquipType.weapon).IsEmpty())
            {
                ((IGameItemStackInternal)State.GetEquip(EquipType.weapon)).Durability--;
                CheckMainWeaponForBroken();
            }
        }

        protected override void AfterSetState()
        {
            RecalcStats();
            for (int i = 0; i < State.Equips.Stacks.Count; i++)
            {
                var item = State.Equips.Stacks[i];
                ((IGameItemStackInternal)item).CollectedCount = item.Count;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EquipmentModuleState();
            State.Equips = GameItemStorage.CreateByCapacity(EquipKeys.Length);
        }

        private void CheckMainWeaponForBroken()
        {
            // The event is pushed while the slot still holds the item, so its id can be read
            // before RemoveAt clears it.
            if (State.GetEquip(EquipType.weapon).Durability <= 0)
            {
                SharedLogic.EventManager.PushEvent(new SomethingBrokenEvent(State.GetEquip(EquipType.weapon).ItemId));
                State.Equips.RemoveAt((byte)EquipType.weapon);
                RecalcStats();
                SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
            }
        }

        [SharedLogicCommand]
        internal void ProceedInteract(int durabilityCost)
        {
            if (!State.GetEquip(EquipType.weapon).IsEmpty())
            {
                ((IGameItemStackInternal)State.GetEquip(EquipType.weapon)).Durability -= durabilityCost;

                CheckMainWeaponForBroken();
            }
        }

        public float GetAttackSpeedStat()
        {
            return _attackSpeed;
        }

        public int GetPlayerSpeedStat()
        {
            // Returns only the bonus from armor. Base speed 80 with +8 from boots returns 8.
            return _speed - DefaultSpeed;
        }

        public float GetAttackStat()
        {
            return _attack;
        }

        public int GetArmorStat()
        {
            return _armor;
        }

        public bool IsWeaponInFastSlot(string id)
        {
            // An empty fast slot counts as holding DefaultWeapon, so asking about its id returns
            // true.
            if (!State.GetEquip(EquipType.fastslot).IsEmpty())
                return State.GetEquip(EquipType.fastslot).ItemId == id;
            else return DefaultWeapon.Id == id;
        }

        public bool IsWeaponEquiped(string id)
        {
            if (!State.GetEquip(EquipType.weapon).IsEmpty())
                return State.GetEquip(EquipType.weapon).ItemId == id;
            else
                return DefaultWeapon.Id == id;
        }

        public bool IsBugEquiped(string id)
        {
            // The bag slot has no default, so an empty slot never matches.
            return !State.GetEquip(EquipType.bag).IsEmpty() && State.GetEquip(EquipType.bag).ItemId == id;
        }

        /// <summary>
        /// Scans every slot, so an id matches wherever it is equipped, including the fast slot and
        /// the bag slot.
        /// </summary>
        public bool IsEquiped(string id)
        {
            for (var i = 0; i < EquipKeys.Length; i++)
            {
                var slotId = EquipKeys[i];
                if (!State.GetEquip(slotId).IsEmpty() && State.GetEquip(slotId).ItemId == id)
                    return true;
            }
            return false;
        }

        void IStorage.SetAt(int index, string item, byte count, byte collectedCount, int durability)
        {
            if (Definitions.Get<GameItem>(item).StackSize < count)
                throw new ArgumentOutOfRangeException(nameof(item));
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));


            // Only items not yet collected are counted. For example, count 5 with collectedCount 2
            // records a Get statistic of 3.
            if (count - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, count - collectedCount);

            State.Equips.SetAt(index, item, count, count, durability);
        }

        /// <summary>
        /// These members pass straight through to State.Equips.
        /// </summary>
        int IStorage.Count(string id) => State.Equips.Count(id);
        List<GameItemsStack> IStorage.GetAllElements() => State.Equips.Stacks;
        GameItemsStack IStorage.GetAt(int index) => State.Equips.GetAt(index);
        void IStorage.RemoveAt(int index, bool silence) => State.Equips.RemoveAt(index, silence);
        void IStorage.RemoveOneAt(int index) => State.Equips.RemoveOneAt(index);
        int IStorage.GetFreeStacksCount() => State.Equips.GetFreeStacksCount();

        int IStorage.Add(string item, int count, int collectedCount, float durabilityMult)
        {
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));

            var r = State.Equips.Add(item, count, count, durabilityMult);

            if (r - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, r - collectedCount);

            return r;
        }

        void IStorage.AddListener(Action action) => State.Equips.AddListener(action);
        void IStorage.RemoveListener(Action action) => State.Equips.RemoveListener(action);
        void IStorage.InvokeChange() => State.Equips.OnStorageChange();
        void IStorage.Separate(int index) => State.Equips.Separate(index);

        void IStorage.Remove(string id, int count) => State.Equips.Remove(id, count);
        int IStorage.GetMaxCapacity() => State.Equips.MaxCapacity;
        int IStorage.GetFreeStackIndex() => State.Equips.GetFreeStackIndex();
        int IStorage.FreeCountFor(string id) => State.Equips.FreeCountFor(id);

    }

    /// <summary>
    /// Serialized with MessagePack. Only Equips has a key, so the cached stats in EquipmentModule
    /// must be rebuilt after loading.
    /// </summary>
    [MessagePackObject]
    public class EquipmentModuleState
    {
        [Key(0)]
        public GameItemStorage Equips;

        /// <summary>
        /// Reads the stack whose index is the EquipType's numeric value.
        /// </summary>
        public GameItemsStack GetEquip(EquipType type) => Equips.Stacks[(byte)type];
    }
}
