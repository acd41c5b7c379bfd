/*
 * Quest item definition bound to the QuestItems page, adding nothing to GameItem.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("QuestItems")]
    public class QuestItemDef : GameItem
    {

    }
}
