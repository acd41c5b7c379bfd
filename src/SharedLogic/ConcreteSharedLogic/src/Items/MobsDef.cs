/*
 * Enemy definition from the MOBS page with combat stats, experience, drop ids and prefab,
 * spawnable on islands through IIslandSpawnable.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("MOBS")]
    public class MobsDef : Localizable, IIslandSpawnable
    {
        public float HP;

        public float DMG;

        public float AttackSpd;

        public float MoveSpeedKoeff;
        public float WalkSpeedKoeff;

        public int exp;

        public string[] DropId;

        public string PrefabName;
        public int Slots;

        /// <summary>
        /// Id is inherited, since this class does not declare it.
        /// </summary>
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
