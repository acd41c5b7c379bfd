/*
 * Bag item definition bound to the Bags page, adding a cell Capacity to GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Bags")]
    public class BagDef : GameItem
    {
        /// <summary>
        /// Number of cells 
        /// </summary>
        public int Capacity;
    }
}
