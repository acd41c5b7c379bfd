/*
 * Defines MessagePack-serialized state for islands: per-island info, timestamps keyed by string,
 * the current island and death info. Per-object records hold alive status, storage and death data.
 */
using MessagePack;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class IslandObjectState
    {
        [Key(0)] public Dictionary<string, IslandState> Info;

        [Key(1)] public Dictionary<string, long> TimeStamps;

        [Key(2)] public string CurrentIsland;

        [Key(3)] public PlayerDieInfo DieInfo;


        [Key(4)] public bool FirstIslandExited;
    }


    [MessagePackObject]
    public class IslandObject

    {
        [Key(0)] public int Id;

        [Key(1)] public bool IsAlive;
        [Key(2)] public int InventoryId;
        [Key(3)] public SharedVector3 DieCoords;
        [Key(4)] public bool AlreadyInteracted;
        [Key(5)] public int Hash;

        public static IslandObject CreateById(int id, int hash)
        {
            // New objects start alive, with InventoryId -1 instead of a storage id and no death
            // coordinates.
            return new IslandObject() {Id = id, IsAlive = true, InventoryId = -1, DieCoords = null, Hash = hash};
        }
    }

    public class FastUsageSlotChangeEvent
    {
    }
}
