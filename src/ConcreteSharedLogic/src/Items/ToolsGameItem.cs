/*
 * GameItem row bound to the TOOLS page. Its Durability is exposed through IDurabityble, which
 * GameItemStorage reads to set stack durability.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("TOOLS")]
    public class ToolsGameItem : GameItem, IDurabityble, IUsable {
        public string PrefabName;
        public float Damage;
        public float CritMultiplier;
        public float Ats;
        public int Durability;
        public int Tier;
        public ToolTypes ToolType;
        public float Range;
        public CrosshairType CrosshairType;


        public GameObject LoadPrefab() {
            // Resources.Load returns null if no asset exists at this path under a Resources
            // folder.
            return Resources.Load<GameObject>("Tools/" + PrefabName);
        }

        public int GetDurability() {
            return Durability;
        }
    }
}
