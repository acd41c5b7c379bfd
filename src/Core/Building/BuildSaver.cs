/*
 * Saves placed build pieces to the shared BuildModule and rebuilds them from it. Save turns each
 * BuildUnit under this object into a container holding its local pose, stability, prefab enum,
 * level and the ID of its parent BuildUnit. Load restores them in two passes: it first
 * instantiates every piece, then reparents each one by ID, so a child may come before its parent
 * in the array. Start loads immediately, so the module's containers must already be available
 * then.
 */
namespace Core.Building
{
    using ConcreteSharedLogic.Modules;
    using ConcreteSharedLogic.src;
    using ConcreteSharedLogic.src.Items;
    using Pathfinding;
    using UnityEngine;

    public class BuildSaver : MonoBehaviour
    {
        private BuildModule _buildModule;

        private void Start()
        {
            _buildModule = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>();
            Load(_buildModule.GetContainers());
        }

        [ContextMenu("Save")]
        public void Save()
        {
            // Includes this object's own BuildUnit if it has one; by default inactive children are
            // not included.
            BuildUnit[] buildUnits = GetComponentsInChildren<BuildUnit>();
            BuildContainer[] buildContainers = new BuildContainer[buildUnits.Length];
            // IDs are assigned to every unit before any container is filled, so a parent's new ID
            // is already set when its child is recorded, whatever the order. Numbering starts at 1
            // because 0 means no parent.
            for (int i = 0; i < buildUnits.Length; i++)
            {
                buildContainers[i] = new BuildContainer();
                buildUnits[i].SetBuildID(i + 1);
            }
            for (int i = 0; i < buildUnits.Length; i++)
            {
                Vector3 locPos = buildUnits[i].transform.localPosition;
                buildContainers[i].LocalPositionX = locPos.x;
                buildContainers[i].LocalPositionY = locPos.y;
                buildContainers[i].LocalPositionZ = locPos.z;
                // localEulerAngles gives values in the 0 to 360 range, which Load writes back
                // unchanged.
                Vector3 locRot = buildUnits[i].transform.localEulerAngles;
                buildContainers[i].LocalRotationX = locRot.x;
                buildContainers[i].LocalRotationY = locRot.y;
                buildContainers[i].LocalRotationZ = locRot.z;

                buildContainers[i].Stability = buildUnits[i].GetStability();
                buildContainers[i].BuildPath = buildUnits[i].GetEnumPath();
                buildContainers[i].BuildID = buildUnits[i].GetBuildID();
                buildContainers[i].Level = buildUnits[i].GetLevel();

                // Only the direct parent is checked; a parent without a BuildUnit, such as this
                // saver, is stored as 0.
                BuildUnit tmpStablility = buildUnits[i].transform.parent.GetComponent<BuildUnit>();
                if (tmpStablility == null)
                {
                    buildContainers[i].BuildParentID = 0;
                }
                else
                {
                    buildContainers[i].BuildParentID = tmpStablility.GetBuildID();
                }
            }
            _buildModule.SetContainers(buildContainers);
        }

        public void Load(BuildContainer[] containers)
        {
            BuildUnit[] buildUnits = new BuildUnit[containers.Length];
            for (int i = 0; i < containers.Length; i++)
            {
                // Level-0 containers are skipped and leave null slots, and any child whose parent
                // was skipped falls back to this object in the second pass.
                if (containers[i].Level != 0)
                {
                    // The stored byte is cast back to the enum, and the enum's name is the prefab
                    // name under Resources "Builds/".
                    BuildPathBad tmpPath = (BuildPathBad)containers[i].BuildPath;
                    GameObject obj = Instantiate(Resources.Load<GameObject>("Builds/" + tmpPath.ToString()));
                    BuildUnit unit = obj.GetComponent<BuildUnit>();

                    unit.SetStability(containers[i].Stability);
                    unit.SetBuildID(containers[i].BuildID);
                    buildUnits[i] = unit;
                    // InitVoid sets a positive level before the unit's Start runs, so Start does
                    // not begin the placement coroutine and no fade-in plays.
                    unit.InitVoid(containers[i].Level);
                    if (obj.GetComponent<PreBuildColor>())
                    {
                        // Loaded pieces skip the preview colouring and immediately cut the
                        // navmesh, as a newly built piece does.
                        obj.GetComponent<PreBuildColor>().enabled = false;
                    }
                    if (obj.GetComponent<NavmeshCut>())
                    {
                        obj.GetComponent<NavmeshCut>().enabled = true;
                    }
                }
            }
            for (int i = 0; i < buildUnits.Length; i++)
            {
                if (buildUnits[i] != null)
                {
                    BuildUnit tmpStabUnit = GetStabByID(containers[i].BuildParentID, buildUnits);
                    if (tmpStabUnit != null)
                    {
                        buildUnits[i].transform.SetParent(tmpStabUnit.transform);
                    }
                    else
                    {
                        // Pieces whose parent ID matches no loaded unit are placed directly under
                        // the saver.
                        buildUnits[i].transform.SetParent(this.transform);
                    }
                    // The local pose is written after SetParent, so it is relative to the restored
                    // parent, as it was when saved.
                    Vector3 locPos = new Vector3(containers[i].LocalPositionX, containers[i].LocalPositionY, containers[i].LocalPositionZ);
                    buildUnits[i].transform.localPosition = locPos;

                    Vector3 locRot = new Vector3(containers[i].LocalRotationX, containers[i].LocalRotationY, containers[i].LocalRotationZ);
                    buildUnits[i].transform.localEulerAngles = locRot;

                    // Includes inactive children so every PermanentRotation re-applies its angle
                    // after the pose is restored.
                    PermanentRotation[] rotations = buildUnits[i].GetComponentsInChildren<PermanentRotation>(true);
                    foreach (var item in rotations)
                    {
                        item.SetAngle();
                    }

                }
            }
        }

        /// <summary>
        /// Linear search that returns the first match and skips null slots; a parent ID of 0 finds
        /// nothing as long as IDs come from Save.
        /// </summary>
        private BuildUnit GetStabByID(int ID, BuildUnit[] stabs)
        {
            for (int i = 0; i < stabs.Length; i++)
            {
                if (stabs[i] != null && stabs[i].GetBuildID() == ID)
                {
                    return stabs[i];
                }
            }
            return null;
        }
    }
}
