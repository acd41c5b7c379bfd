/*
 * Plain data record of one condition: its id, type, comparison, target item, counter, island pool
 * and cooldown.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDGENERATOR")]
    public class ConditionConfig
    {
        public string ConditionID;
        public string ConditionType;
        public string TemporaryType;
        public string CompareType;
        public string ItemId;
        public int Counter;
        public string[] IslandPool;
        public int ConditionCooldown;
    }
}
