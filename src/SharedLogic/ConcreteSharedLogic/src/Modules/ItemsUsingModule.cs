/*
 * Carries out the use of an inventory slot, based on the exact runtime type of the item's
 * definition. Tools, armor and bags are equipped, and consumables go to PlayerStatsModule. Coins,
 * black marks and loot boxes become one unit of money, one mark or one mailed lootbox, and one
 * unit is removed from the slot. CanUse is a separate check by item id.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class ItemsUsingModule : ModuleBase<EmptyState>
    {
        public ItemsUsingModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Types are compared with ==, so a subclass of a listed definition type does not match its
        /// branch. Any unmatched type throws NotImplementedException. Each use converts exactly one
        /// unit.
        /// </summary>
        [SharedLogicCommand]
        internal void UseItem(int inventorySource, int slotId)
        {
            var inventorySlot = SharedLogic.Get<StoragesModule>().GetAt(inventorySource, slotId);

            var itemId = inventorySlot.ItemId;

            var def = Definitions.Get<GameItem>(itemId);
            var type = def.GetType();
            if (type == typeof(ToolsGameItem))
            {
                SharedLogic.Get<EquipmentModule>().EquipWeapon(inventorySource, slotId);
            }
            else if (type == typeof(ArmorDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipArmor(inventorySource, slotId, (def as ArmorDef).Type);
            }
            else if (type == typeof(Consumables))
            {
                SharedLogic.Get<PlayerStatsModule>().UseConsumables(inventorySource, slotId);
            }
            else if (type == typeof(BagDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipBug(inventorySource, slotId);
            }
            else if (type == typeof(CoinsDef))
            {
                SharedLogic.Get<MoneyModule>().AddMoney(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (type == typeof(BlackMarkDef))
            {
                SharedLogic.Get<BlackMarkModule>().AddMark(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (type == typeof(LootBoxItem))
            {
                SharedLogic.Get<MailStorageModule>().AddLootbox(itemId, 1, "LootboxFromInventory", true);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns false for an id with no definition and for furniture or resource items, and true
        /// for every other definition type.
        /// </summary>
        public bool CanUse(string itemId)
        {
            var def = Definitions.TryGet<GameItem>(itemId);
            if (def == null)
            {
                return false;
            }

            var type = def.GetType();
            if (type == typeof(FurnituresItems) || type == typeof(ResourceGameItem))
            {
                return false;
            }

            return true;
        }
    }
}
