/*
 * Holds an armor definition's fields and returns its Durability value through GetDurability, which
 * the IDurabityble interface requires.
 */
using ConcreteSharedLogic.src.Modules;
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ARMOR")]
    public class ArmorDef : GameItem, IDurabityble
    {
        public EquipType Type; 
        public int Armor;
        public int Durability;
        public int MoveSpeed;

        public int GetDurability()
        {
            return Durability;
        }
    }
}
