using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("AGGROMOB")]
    public class AggroMobs
    {
        /// <summary>
        /// Island and enemy, both referenced by name.
        /// </summary>
        public string IslandName;

        public string EnemyName;

        /// <summary>
        /// 0 - не появляется через врем
        /// </summary>
        public int SpawnTime;

        /// <summary>
        /// 0 - время спавна через время после первого спавна(время первого)
        /// </summary>
        public int SpawnAfterFirst;
    }
}
