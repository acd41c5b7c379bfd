/*
 * An item definition carrying hunger, thirst and health amounts, marked usable through IUsable.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("CONSUMABLES")]
    public class Consumables : GameItem,IUsable
    {
        public int Hunger;
        public int Thirst;
        public int Health;
    }
}
