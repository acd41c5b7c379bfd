/*
 * Black mark item definition bound to the BlackMarks page, adding nothing to GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BlackMarks")]
    public class BlackMarkDef : GameItem
    {

    }
}
