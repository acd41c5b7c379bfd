/*
 * Converts the old equipment save into the current equipment module layout. The old layout kept
 * the fast-usage item, the main weapon, a string slot and a type-keyed map apart from each other.
 * Migrate builds a new shared-logic core, takes the equipment info from it, and writes each old
 * item into a numbered slot with SetAt. The result replaces the equipment entry in the save
 * dictionary.
 */
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    #region Old save formats
    public class VersionOneMigrator
    {
        #region Old formats
        /// <summary>
        /// The old item record. Only Id, Durability and SafeCount are serialized; the members
        /// marked IgnoreMember are not stored.
        /// </summary>
        [MessagePackObject]
        public class WithDurabilitySerializedItem : IDurabityble
        {
            [Key(0)]
            public string Id;
            [Key(1)]
            public int Durability;
            /// <summary>
            /// The count is kept in a SafeByte, and Count reads and writes through it.
            /// </summary>
            [Key(2)]
            public SafeByte SafeCount = new SafeByte();
            [IgnoreMember]
            public float TotalDurability;
            [IgnoreMember]
            public int Armor;
            [IgnoreMember]
            public byte Count
            {
                get { return SafeCount.Value; }
                set { SafeCount.Value = value; }
            }

            public int GetDurability()
            {
                return Durability;
            }
        }

        [MessagePackObject]
        public class EquipmentModuleStateOld
        {
            [Key(0)]
            public Dictionary<EquipType, WithDurabilitySerializedItem> Equips;

            [Key(1)]
            public WithDurabilitySerializedItem MainWeapon;

            [Key(2)]
            public WithDurabilitySerializedItem FastUsagSlot;

            [Key(3)]
            public string BugSlot;
        }
        #endregion
        /// <summary>
        /// Does nothing when the save dictionary has no equipment entry.
        /// </summary>
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            // A fresh core supplies the equipment info that the old items are written over.
            var core = global::ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic();
            core.UpdateSerializedState();

            if (saves.ContainsKey(global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)]))
            {
                var key = global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)];
                var oldState = Serializer.Deserialize<EquipmentModuleStateOld>(saves[key]);
                var newState = core.Get<EquipmentModule>().GetInfo();
                if (oldState.FastUsagSlot != null)
                {
                    if (!string.IsNullOrEmpty(oldState.FastUsagSlot.Id))
                    {
                        // The fast-usage item goes to slot 5 with its stored count. The count is
                        // passed for both of SetAt's count arguments.
                        newState.Equips.SetAt(5, oldState.FastUsagSlot.Id, (byte)oldState.FastUsagSlot.Count, (byte)oldState.FastUsagSlot.Count, oldState.FastUsagSlot.Durability);
                    }
                }
                if (oldState.MainWeapon != null)
                {
                    // An empty main weapon id or "weapon_hand" is skipped, so slot 4 keeps its
                    // value from the fresh core.
                    if (!string.IsNullOrEmpty(oldState.MainWeapon.Id) && oldState.MainWeapon.Id != "weapon_hand")
                    {
                        newState.Equips.SetAt(4, oldState.MainWeapon.Id, (byte)1, (byte)1, oldState.MainWeapon.Durability);
                    }
                }
                if (!string.IsNullOrEmpty(oldState.BugSlot))
                {
                    // The string slot has no durability in the old layout, so it goes to slot 6
                    // with durability 0.
                    newState.Equips.SetAt(6, oldState.BugSlot, (byte)1, (byte)1, 0);
                }
                foreach (var equip in oldState.Equips)
                {
                    if (equip.Value != null)
                    {
                        // Each EquipType key is cast to byte and used as the slot index, and each
                        // item gets a count of 1. Null entries are skipped.
                        newState.Equips.SetAt((byte)equip.Key, equip.Value.Id, (byte)1, (byte)1, equip.Value.Durability);
                    }
                }
                saves[key] = Serializer.Serialize(newState);
            }
        }
    }
    #endregion
}
