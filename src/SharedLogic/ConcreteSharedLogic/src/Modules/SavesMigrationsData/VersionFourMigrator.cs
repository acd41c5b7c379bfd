/*
 * Converts the saved island-objects state from the older layout to IslandObjectState, inside the
 * save dictionary that is keyed by module hash. Only the current island, die info, first-exit flag
 * and timestamps carry over. The per-island object records are dropped, and Info starts empty. The
 * old records are still read before they are dropped, and the storages module state is cleaned
 * with them. Each old object with an InventoryId above 1 has that storage removed, and the
 * storages state is then written back.
 */
using MessagePack;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    #region Old save formats
    /// <summary>
    /// Holds the old layout classes that this migration reads. Migrate is its only entry point.
    /// </summary>
    public class VersionFourMigrator
    {
        #region Old formats
        /// <summary>
        /// The old per-object record. CreateById gives InventoryId -1, which the migration treats
        /// as having no storage.
        /// </summary>
        [MessagePackObject]
        public class IslandObjectOld
        {
            [Key(0)]
            public int Id;

            [Key(1)]
            public bool IsAlive;

            [Key(2)]
            public int InventoryId;

            [Key(3)]
            public SharedVector3 DieCoords;

            [Key(4)]
            public bool AlreadyInteracted;

            public static IslandObjectOld CreateById(int id)
            {
                return new IslandObjectOld()
                {
                    Id = id,
                    IsAlive = true,
                    InventoryId = -1,
                    DieCoords = null
                };
            }
        }

        [MessagePackObject]
        public class SphereInfoOld
        {
            [Key(0)]
            public int Seed;

            [Key(1)]
            public IslandObjectOld[] IslandObjects;
        }

        /// <summary>
        /// The old top-level state. Info is keyed by island name, then by sphere id.
        /// </summary>
        [MessagePackObject]
        public class IslandObjectStateOld
        {
            [Key(0)]
            public Dictionary<string, Dictionary<int, SphereInfoOld>> Info;

            [Key(1)]
            public Dictionary<string, long> TimeStamps;

            [Key(2)]
            public string CurrentIsland;

            [Key(3)]
            public PlayerDieInfo DieInfo;

            [Key(4)]
            public bool FirstIslandExited;
        }
        #endregion

        /// <summary>
        /// Changes the save dictionary in place. It does nothing when there is no island-objects
        /// entry.
        /// </summary>
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            if (saves.ContainsKey(global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(IslandObjectsModule)]))
            {
                var key = global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(IslandObjectsModule)];
                // The old bytes are read with the old layout before the entry is overwritten.
                var oldState = Serializer.Deserialize<IslandObjectStateOld>(saves[key]);
                var newState = new IslandObjectState()
                {
                    CurrentIsland = oldState.CurrentIsland,
                    DieInfo = oldState.DieInfo,
                    FirstIslandExited = oldState.FirstIslandExited,
                    TimeStamps = oldState.TimeStamps,
                    Info = new Dictionary<string, IslandState>()
                };
                // The new island state is stored before any storage cleanup, so it is migrated
                // even when there is no storages entry.
                saves[key] = Serializer.Serialize(newState);
                if (oldState.Info != null)
                {
                    // Storage cleanup happens only if the old state had Info and a storages entry
                    // exists. Otherwise the storages bytes are left as they are.
                    if (saves.ContainsKey(global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(StoragesModule)]))
                    {
                        var sKey = global::ConcreteSharedLogic.ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(StoragesModule)];
                        var storages = Serializer.Deserialize<StoragesModuleState>(saves[sKey]);
                        foreach (var info in oldState.Info)
                        {
                            var islandKey = info.Key;
                            UnityEngine.Debug.Log("migrate island objects for island " + islandKey);
                            var speres = info.Value;
                            // Null islands, spheres, object arrays and objects are skipped at each
                            // level, not treated as errors.
                            if (speres != null)
                            {
                                foreach (var spere in speres)
                                {
                                    var sphereId = spere.Key;
                                    var sphere = spere.Value;
                                    if (sphere != null)
                                    {
                                        if (sphere.IslandObjects != null)
                                        {
                                            foreach (var islandObject in sphere.IslandObjects)
                                            {
                                                if (islandObject != null)
                                                {
                                                    // Only ids above 1 count. For example, the default
                                                    // -1 and ids 0 and 1 are skipped, while 7 removes
                                                    // storage 7 if it exists.
                                                    if (islandObject.InventoryId > 1)
                                                    {
                                                        UnityEngine.Debug.Log($"migrate object {islandObject.Id} with inventory id {islandObject.InventoryId} for island {islandKey}");
                                                        if (storages.Storages.ContainsKey(islandObject.InventoryId))
                                                        {
                                                            storages.Storages.Remove(islandObject.InventoryId);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    
                                }
                            }
                        }
                        // The storages state is written back once, after every island has been
                        // processed.
                        saves[sKey] = Serializer.Serialize(storages);
                    }
                }
            }
        }
    }
    #endregion
}
