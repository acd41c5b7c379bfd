/*
 * Tracks the player's hunger, thirst, health and name, clamping stats as they change and pushing
 * events for starvation, dehydration, health change, name change and death. Consuming an item
 * removes it from storage, applies its Consumables definition and returns an empty flask for
 * water. Damage is reduced by the equipment module first; reaching zero health resets every stat
 * to its default and pushes a death event. AfterSetState must run before ProceedDamage, because it
 * caches the equipment module that ProceedDamage calls.
 */
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    public class PlayerStatsModule : ModuleBase<PlayerStats>
    {        
        /// <summary>
        /// Set in AfterSetState; null until then.
        /// </summary>
        EquipmentModule _equipmentModule;


        #region Client&Server

        public PlayerStatsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {   
        }

        #endregion

        #region Server
        
        /// <summary>
        /// Negative values drain hunger. Only the floor of 0 is enforced here, and every call that
        /// leaves hunger at or below 0 pushes another starvation event; the cap of 100 is applied
        /// in UseConsumables.
        /// </summary>
        [SharedLogicCommand]
        internal void AddHunger(float value)
        {
            State.Hunger.Value += value;
            if (State.Hunger.Value <= 0) 
            {
                State.Hunger.Value = 0;
                SharedLogic.EventManager.PushEvent(new PlayerStatsStarvedEvent());
            }
        }

        /// <summary>
        /// Same rule as AddHunger, for thirst and the dehydration event.
        /// </summary>
        [SharedLogicCommand]
        internal void AddThirst(float value)
        {
            State.Thirst.Value += value;
            if (State.Thirst.Value <= 0)
            {
                State.Thirst.Value = 0;
                SharedLogic.EventManager.PushEvent(new PlayerStatsDehydratedEvent());
            }
        }

        [SharedLogicCommand]
        internal void ChangeName(string name)
        {
            State.Name = name;
            SharedLogic.EventManager.PushEvent(new PlayerStatsNameChangedEvent());
        }

        /// <summary>
        /// The stack's id is read before one item is removed, so it is still known afterwards. A
        /// Get statistic is stored only for storages other than the player and building ones, and
        /// only when the stack's CollectedCount is 0.
        /// </summary>
        internal void UseConsumables(int inventorySource, int slotIndex)
        {

            var storagesModule = SharedLogic.Get<StoragesModule >();
            var stack = storagesModule.GetAt(inventorySource, slotIndex);
            var itemId = stack.ItemId;

            if (inventorySource != (int)StorageIds.Player && inventorySource != (int)StorageIds.BuildingStorageId)
            {
                if (stack.CollectedCount == 0)
                {
                    SharedLogic.Get<StatisticModule>().StoreStatitic(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType.Get, stack.ItemId, 1);
                }
            }

            storagesModule.RemoveOneAt(inventorySource, slotIndex);
    
            UseConsumables(itemId);
            // The empty flask goes back into the storage the water came from.
            CheckBottle(itemId, inventorySource);


        }
        
        public string GetName()
        {
            return State.Name;
        }
        
        /// <summary>
        /// Exact comparison works because AddThirst clamps to exactly 0.
        /// </summary>
        public bool IsDehydrated()
        {
            return State.Thirst.Value == 0;
        }

        /// <summary>
        /// Exact comparison works because AddHunger clamps to exactly 0.
        /// </summary>
        public bool IsStarved()
        {
            return State.Hunger.Value == 0;
        }

        void CheckBottle(string id, int inventorySource)
        {
            if (id == "food_water")
            {
                SharedLogic.Get<StoragesModule>().Add(inventorySource, "res_empty_flask", 1);
            }
        }

        /// <summary>
        /// No storage item is removed here; a water flask is returned to the player storage.
        /// </summary>
        internal void UseConsumableFromFastUsage(string id)
        { 
            UseConsumables(id);
            CheckBottle(id, (int)StorageIds.Player);
        }

        internal void UseConsumableFromFastUsageAD()
        { 
            UseConsumablesAD();
        }
        /// <summary>
        /// Restores health to 100 without touching hunger or thirst and without pushing a health
        /// event.
        /// </summary>
        void UseConsumablesAD()
        {
            State.Health.Value = 100;
        }

        /// <summary>
        /// Each stat gets the definition's value and is capped at 100, with no lower clamp.
        /// Example: health 90 plus 25 ends at 100. Only the health change pushes an event, and a
        /// Use statistic is stored.
        /// </summary>
        void UseConsumables(string item)
        {
            var consumable = Definitions.Get<Consumables>(item);

            State.Health.Value += consumable.Health;
            if(State.Health.Value > 100)
            {
                State.Health.Value = 100;
            }
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());


            State.Hunger.Value += consumable.Hunger;
            if(State.Hunger.Value > 100)
            {
                State.Hunger.Value = 100;
            }
           

            State.Thirst.Value += consumable.Thirst;
            if(State.Thirst.Value > 100)
            {
                State.Thirst.Value = 100;
            }
            SharedLogic.Get<StatisticModule>().StoreStatitic(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType.Use, item, 1);
        }


        /// <summary>
        /// Equipment absorbs part of the damage and the rest is subtracted. Until the tutorial is
        /// completed health cannot fall below 20, so death is impossible then. Example: health 30,
        /// remaining damage 15 gives 15, raised to 20. Returns true when the player died and stats
        /// were reset.
        /// </summary>
        [SharedLogicCommand]
        internal bool ProceedDamage(float dmg)
        {
            var sparedDamage = _equipmentModule.ProccedDamage(dmg);
            var localValue = State.Health.Value - sparedDamage;
            if (localValue < 20 && !SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
                localValue = 20;
            State.Health.Value = localValue;
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());
            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;
                this.Reset();
                SharedLogic.EventManager.PushEvent(new PlayerStatsDieEvent());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bypasses equipment and the tutorial floor of 20; otherwise death handling matches
        /// ProceedDamage.
        /// </summary>
        [SharedLogicCommand]
        internal bool ProceedCrystalDamage(float dmg)
        {
            State.Health.Value -= dmg;
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());
            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;
                Reset();
                SharedLogic.EventManager.PushEvent(new PlayerStatsDieEvent());
                return true;
            }

            return false;

        }

        /// <summary>
        /// Replaces State with a new object, so references to the old SafeFloat instances no longer
        /// reflect the player.
        /// </summary>
        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        public float GetHunger()
        {
            return State.Hunger.Value;
        }
        
        public float GetThirst()
        {
            return State.Thirst.Value;
        }

        public float GetHealth()
        {
            return State.Health.Value;
        }

        /// <summary>
        /// A loaded state with no health left is reset to defaults before the equipment module is
        /// cached.
        /// </summary>
        protected override void AfterSetState()
        {
            if (State.Health.Value <= 0)
            {
                Reset();
            }

            _equipmentModule = SharedLogic.Get<EquipmentModule>();

        }


        #endregion

        #region Sever&Client

        System.Random _r = new System.Random();

        /// <summary>
        /// Hunger, thirst and health start at 100 and the name at User; the health event lets
        /// listeners refresh after a reset.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new PlayerStats()
            {
                Hunger = new SafeFloat(),
                Thirst = new SafeFloat(),
                Health= new SafeFloat(),
            };
            State.Hunger.Value = 100;
            State.Thirst.Value = 100;
            State.Health.Value = 100;
            State.Name = "User";
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());
        }


        #endregion
    }
    
    
    
}
