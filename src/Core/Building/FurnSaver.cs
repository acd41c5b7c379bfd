/*
 * Saves and restores placed furniture through FurnitureModule. Save turns every object tagged
 * "Furniture" into a FurnitureContainer holding its position, Euler angles, type byte and
 * FurnitureId. Start runs Load once on the module's containers. Load instantiates the prefab named
 * after each type from Resources/Furnitures and restores its pose and ids.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Building
{
    public class FurnSaver : MonoBehaviour
    {
        private FurnitureModule _furnModule;

        private void Start()
        {
            _furnModule = UnitySharedLogic.Instance.SharedLogic.Get<FurnitureModule>();
            Load(_furnModule.GetContainers());
        }

        [ContextMenu("Save")]
        public void Save()
        {
            var objects = GameObject.FindGameObjectsWithTag("Furniture");
            var containers = new FurnitureContainer[objects.Length];
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = new FurnitureContainer();
                // The field is named LocalPosition, but it stores the world position, and Load
                // restores it as a world position, so the two stay consistent.
                containers[i].LocalPosition = SharedVector3.FromVector(objects[i].transform.position);
                containers[i].LocalRotation = SharedVector3.FromVector(objects[i].transform.eulerAngles);
                // The type enum is narrowed to a byte, so it round-trips only for values in 0–255.
                containers[i].ID = (byte)objects[i].GetComponentInChildren<FurnUnit>(true).GetIDEnum();
                containers[i].IntID = objects[i].GetComponentInChildren<FurnUnit>(true).FurnitureId;
            }

            _furnModule.SetContainers(containers);
        }

        public void Load(FurnitureContainer[] containers)
        {
            for (int i = 0; i < containers.Length; i++)
            {
                // The byte is cast back to FurnIDEnum, and its name serves as both the prefab path
                // and the id given to FurnUnit.
                var id = (FurnIDEnum) containers[i].ID;
                GameObject furnitur = Instantiate(Resources.Load<GameObject>("Furnitures/" + id.ToString()));
                var position = containers[i].LocalPosition;
                furnitur.transform.position = position.ToVector3();
                var rotation = containers[i].LocalRotation;
                furnitur.transform.eulerAngles = rotation.ToVector3();
                var furnUnit = furnitur.GetComponentInChildren<FurnUnit>(true);
                furnUnit.SetID(((FurnIDEnum) containers[i].ID).ToString());
                var containerIntId = containers[i].IntID;
                var containerIntEnum = (FurnIDEnum)containers[i].ID;
                // SetupFromSave receives the saved per-instance integer id together with the type
                // name.
                furnUnit.SetupFromSave(containerIntId, containerIntEnum.ToString());
            }
        }
    }
}
