/*
 * Loads island layouts from JSON text assets under Def/IslandsMaps with Newtonsoft.Json and caches
 * them per island name in a static dictionary. An IslandMap holds its placed objects keyed by
 * integer, plus a stored Hash. ComputeHash sums each object's ObjectID plus the hash of its
 * ConfigID.
 */
using Newtonsoft.Json;
using GALMEZA;
using SharedLogic;
using SharedLogic.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    public static class InslandsMapping
    {
        private const string _resourcesPath = "Def/IslandsMaps";

        private static Dictionary<string, IslandMap> _maps = new Dictionary<string, IslandMap>();

        public static IslandMap GetMap(string islandName)
        {
            // The first request for a name loads and caches the map; later calls return the same
            // instance, so changes made to a returned map are seen by every caller.
            if (!_maps.ContainsKey(islandName))
            {
                var map = LoadMap(islandName);
                _maps.Add(islandName, map);
            }

            return _maps[islandName];
        }

        /// <summary>
        /// Reads the asset on every call without touching the cache.
        /// </summary>
        public static IslandMap LoadMap(string islandName)
        {
            return JsonConvert.DeserializeObject<IslandMap>((Resources.
                Load($"{_resourcesPath}/{islandName}") as TextAsset).text);
        }
    }

    public class IslandMap
    {
        public int Hash;

        public Dictionary<int, IslandObjectConfig> Objects;

        public static int ComputeHash(Dictionary<int, IslandObjectConfig> spheres)
        {
            int res = 0;
            foreach (var s in spheres.Values)
            {
                // Plain addition, so the dictionary's enumeration order does not change the
                // result.
                res += s.ComputeHash();
            }
            return res;
        }
    }

    public class IslandObjectConfig
    {
        public int ObjectID;
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 SpawnPosition;
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 SpawnRotation;
        public string ConfigID;
        public string DropID;
        public bool IsActive;

        public bool IsRenewable;

        public long TimeToRenew;

        public int ComputeHash()
        {
            return ObjectID + HashHelper.ComputeHash(ConfigID);
        }
    }

}
