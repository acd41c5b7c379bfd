/*
 * Serialized record of one player death: the island, the position, the corpse storage id (0 while
 * there is none), the time of death, and whether a resurrection choice is still pending.
 */
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject()]
    public class PlayerDieInfo
    {
        [Key(0)] public string IslandName;
        [Key(1)] public SharedVector3 DieCoords;
        [Key(2)] public int InventoryId;
        [Key(3)] public long TimeStamp;
        [Key(4)] public bool NotFinished;
    }
}
