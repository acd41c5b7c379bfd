/*
 * Island prefab definition from the ISLANDPREFABS page with drop id, chop count, experience per
 * chop and durability cost, returning Id and PrefabName through IIslandSpawnable.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDPREFABS")]
    public class IslandPrefabs: IIslandSpawnable
    {
        public string Id;
        public string DropId;
        public string PrefabName;
        public int ChopCount;
        public int ExpForChop;
        public int DurabilityCost;

        public string GetId()
        {
            return Id;
        }

        public string GetPrefabName()
        {
            return PrefabName;
        }
    }
}
