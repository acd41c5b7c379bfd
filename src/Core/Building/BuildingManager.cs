/*
 * Simpler placement spawner driven by toggle states: each public Get handler loads a fixed prefab
 * from "Builds/PreBuilds/" one frame after its toggle turns on, and destroys the held instance
 * when a toggle turns off. It keeps one tracked instance, replaces it on each new spawn, and
 * neither checks costs nor places anything.
 */
namespace Core.Building
{
    using System.Collections;
    using System.Collections.Generic;
    using DarkTonic.MasterAudio;
    using ConcreteSharedLogic.src.Items;
    using CustomInput;
    using SimpleUI;
    using UnityEngine;
    using UnityEngine.UI;
    using ConcreteSharedLogic.Modules;
    using ConcreteSharedLogic.src.Modules;

    public class BuildingManager : MonoBehaviour
    {
        private GameObject _actualObject;
        /// <summary>
        /// Prefix for every load, e.g. GetWall(true) loads "Builds/PreBuilds/WallFabrickPreBuild".
        /// </summary>
        private string _defaultPath = "Builds/PreBuilds/";

        [ContextMenu("RemoveAll")]
        public void RemoveAll()
        {
            DestroyActual();
        }

        public void GetFound(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "FoundWoodPreBuild"));
        }

        public void GetColumn(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "ColumnWoodPreBuild"));
        }
        public void GetStair(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "StairWoodPreBuild"));
        }

        public void GetWall(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "WallFabrickPreBuild"));
        }

        public void GetWallWindow(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "WallFabrickWindowPreBuild"));
        }

        public void GetWallDoor(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "WallFabrickDoorPreBuild"));
        }

        public void GetHalfWall(bool state)
        {
            StartCoroutine(GetAfterFrame(state, "HalfWallFabrickPreBuild"));
        }
        /// <summary>
        /// Destruction is immediate but creation waits a frame, so an off event from another toggle
        /// in the same frame hits the old instance and not the new one.
        /// </summary>
        public IEnumerator GetAfterFrame(bool state, string name)
        {
            if (state)
            {
                yield return null;
                InstantiateObject(name);
            }
            else
            {
                DestroyActual();
            }
        }

        private void OnEnable()
        {
            SetStartBuild();
        }

        /// <summary>
        /// Unlike BuildManager, this checks only the enabled flag before replaying the on-state of
        /// child toggles.
        /// </summary>
        public void SetStartBuild()
        {
            if (enabled == false)
            {
                return;
            }
            Toggle[] toggles = GetComponentsInChildren<Toggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].isOn)
                {
                    toggles[i].onValueChanged.Invoke(true);
                }
            }
        }

        /// <summary>
        /// Destroys the held preview so it does not stay in the scene while the manager is off.
        /// </summary>
        private void OnDisable()
        {
            DestroyActual();
        }
        private void DestroyActual()
        {
            if (_actualObject != null)
            {
                Destroy(_actualObject);
            }
        }

        public void InstantiateObject(string path)
        {
            // If the prefab is missing, the current instance is kept.
            GameObject prefab = Resources.Load<GameObject>(_defaultPath + path);
            if (prefab == null)
            {
                return;
            }
            DestroyActual();
            _actualObject = Instantiate(prefab);
        }
    }
}
