/*
 * Loot box item definition bound to the LOOTBOX page, adding nothing to GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;
using GALMEZA;
using SharedLogic.Core;
using UnityEngine.Serialization;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("LOOTBOX")]
    public class LootBoxItem : GameItem
    {

    }
}
