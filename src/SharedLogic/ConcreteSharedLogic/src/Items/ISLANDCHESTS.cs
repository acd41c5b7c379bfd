/*
 * Chest definition from the ISLANDCHESTS page that can be placed on islands through
 * IIslandSpawnable, returning Id and PrefabName from GetId and GetPrefabName.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDCHESTS")]
    public class IslandChests : IIslandSpawnable
    {
        public string Id;
        public string DropTableID;
        public string PrefabName;
        public float InteractionTime;
        public VisualEffects VFX;
        public int Slots;

        /// <summary>
        /// Empty cells on the page default to false for both flags.
        /// </summary>
        [DefaultIfEmpty(false)]
        public bool DropToMailStorage;

        [DefaultIfEmpty(false)]
        public bool IsSingleUse;

        public string GetId()
        {
            return Id;
        }

        public string GetPrefabName()
        {
            return PrefabName;
        }

        /// <summary>
        /// Visual effect tier chosen per chest through VFX.
        /// </summary>
        public enum VisualEffects
        {
            Norarity,
            Uncommon,
            Rare,
            Mythical
        }
    }
}
