/*
 * Spawns the current scene's island objects at startup. For each active config it loads a prefab
 * from Resources by the spawnable's prefab name, places it, and parents it under grouping
 * transforms created on demand, one per spawnable type with one per config ID beneath it. In play
 * mode it then fetches or creates the object's state in IslandObjectsModule, merges renderer
 * materials by name into a static cache, and hands config and state to the prefab's IIslandObject
 * component.
 */
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Extensions;
using UnityEngine;

namespace IslandGeneration
{
    public class IslandMapTool : MonoBehaviour
    {
        /// <summary>
        /// Defaults to a mask with only layer 11 set.
        /// </summary>
        [SerializeField] private LayerMask _groundLayers = new LayerMask{value = 1 << 11};

        public string SceneName => gameObject.scene.name;

        /// <summary>
        /// Static, so the name-to-material cache is shared by every instance and kept across scene
        /// loads; the first material seen under a name wins.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, Material> Materials = new System.Collections.Generic.Dictionary<string, Material>();

        private void Start()
        {
            var dataMap = InslandsMapping.GetMap(SceneNames.CurrentScene);

            foreach (var data in dataMap.Objects.Values)
            {
                SpawnIslandObject(data, null);
            }
        }

        private void SetRends(GameObject obj)
        {
            foreach (var rend in obj.GetComponentsInChildren<Renderer>(true))
            {
                if (rend.sharedMaterial == null)
                {
                    Debug.LogWarning("found rend with null material " + obj.name);
                    continue;
                }
                
                var mat = rend.sharedMaterial;

                // Materials exposing _outlineColor stay per-renderer and are never cached or
                // swapped.
                if (mat.HasProperty("_outlineColor"))
                {
                    continue;
                }
                
                // Drops the "(Instance)" suffix so a copied material such as "Rock (Instance)"
                // keys as "Rock".
                string matName = rend.sharedMaterial.name.Replace("(Instance)", string.Empty).Trim();

                if (Materials.ContainsKey(matName))
                {
                    rend.sharedMaterial = Materials[matName];
                    continue;
                }
 
                Materials[matName] = mat;
            }
        }
        
        public void SpawnIslandObject(IslandObjectConfig data, Transform spawnRoot)
        {
            if (!data.IsActive)
            {
                return;
            }
            
            var islandObject = Instantiate(Resources.Load(ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(data.ConfigID).GetPrefabName())) as GameObject;
            islandObject.transform.position = data.SpawnPosition.ToVector3();
            islandObject.transform.rotation = Quaternion.Euler(data.SpawnRotation.ToVector3());
            
            Transform root = spawnRoot ?? GetRootForSphere(data.ConfigID);
            islandObject.transform.SetParent(root);

            foamCamera.NeedUpdate = true;

            // Outside play mode only placement happens: no state registration, material sharing or
            // SetState.
            if (!Application.isPlaying)
            {
                return;
            }
            IslandObjectsModule stateModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
            string sceneName = SceneNames.CurrentScene;
            IslandMap map = InslandsMapping.GetMap(sceneName);
            var objectAdapter = RegisterSpawnedIslandObject(stateModule, map.Hash, data, sceneName);
            
            SetRends(islandObject);
            islandObject.GetComponent<IIslandObject>().SetState(data, objectAdapter);
        }

        /// <summary>
        /// Looks up state by scene and ObjectID; only when none exists does it create one from the
        /// ID and the config's hash and register it under the map hash, so respawning reuses
        /// existing state.
        /// </summary>
        public IslandObject RegisterSpawnedIslandObject(IslandObjectsModule module, int islandMapHash, IslandObjectConfig data, string sceneName)
        {
            IslandObject loaded = module.GetIslandObjectInfo(sceneName, data.ObjectID);
            if (loaded == null)
            {
                loaded = IslandObject.CreateById(data.ObjectID, data.ComputeHash());
                module.RegisterObjectInfo(sceneName, data.ObjectID, loaded, islandMapHash);
            }

            return loaded;
        }

        /// <summary> find parent object for spawned object </summary>
        public Transform GetRootForSphere(string configID)
        {
            // Builds a two-level path under this transform, e.g.
            // <TypeName>_parent/<configID>_parent.
            Transform objectTypeRoot = GetOrCreateRoot(ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(configID).GetType().Name + "_parent", transform);
            return GetOrCreateRoot(configID + "_parent", objectTypeRoot);
        }

        public Transform GetOrCreateRoot(string rootName, Transform rootParent)
        {
            // Find with a plain name checks only direct children, so the same name under another
            // parent gets its own root.
            Transform p = rootParent.Find(rootName);

            if (p == null)
            {
                p = new GameObject(rootName).transform;
                p.SetParent(rootParent);
            }

            return p;
        }
    }
}
