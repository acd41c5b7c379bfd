/*
 * Coins item definition bound to the Coins page, with no members beyond GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Coins")]
    public class CoinsDef : GameItem
    {


       
    }
}
