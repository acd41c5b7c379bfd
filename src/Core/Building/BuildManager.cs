/*
 * Turns the level-1 build definitions into toggles, spawns a placement prefab for the selected
 * type, and turns that prefab into a placed piece when the Build button is released. Start clones
 * a template window for each item and wires its toggle to a Get handler, which records _buildType
 * and calls GetBuild. GetBuild looks up the cost and prefab name, then spawns the prefab a frame
 * later. Update spends the resources, reparents the piece, clears _actualObject and immediately
 * spawns a fresh preview of the same type. Saving is deferred two frames through a coroutine run
 * on the shared-logic singleton.
 */
namespace Core.Building
{
    using System.Collections;
    using System.Collections.Generic;
    using ConcreteSharedLogic.src;
    using ConcreteSharedLogic.src.Items;
    using CustomInput;
    using DarkTonic.MasterAudio;
    using SharedLogic.ConcreteSharedLogic.src.Modules;
    using SimpleUI;
    using UI.PlayerControls;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using static SharedLogic.ConcreteSharedLogic.src.Modules.ActionType;

    public class BuildManager : MonoBehaviour
    {
        /// <summary>
        /// Template for the per-item UI; clones are placed under the same parent as the template.
        /// </summary>
        [SerializeField]
        private GameObject _buildUnitWindow;
        /// <summary>
        /// Written by the Get handlers before GetBuild reads it, so it always holds the most
        /// recently toggled type.
        /// </summary>
        private BuildType _buildType;
        /// <summary>
        /// The preview currently being placed; set to null once it has been built so later destroy
        /// calls leave the placed piece alone.
        /// </summary>
        private GameObject _actualObject;

        private List<BuildItem> _buildItemsWithLevel1;

        /// <summary>
        /// Cost of the selected type as item key to count, filled by SetActualRes and read in
        /// Update for both the check and the deduction.
        /// </summary>
        private Dictionary<string, int> _actualResources;
        private BuildItem _actualBuildItem;

        /// <summary>
        /// Scans every level-1 item; if several share the type the last one wins, and if none
        /// matches the previous cost and item are kept.
        /// </summary>
        public void SetActualRes()
        {
            for (int i = 0; i < _buildItemsWithLevel1.Count; i++)
            {
                if (_buildType == _buildItemsWithLevel1[i].BuildType)
                {
                    _actualResources = _buildItemsWithLevel1[i].Resources;
                    _actualBuildItem = _buildItemsWithLevel1[i];
                }
            }
        }
        private void Start()
        {
            // Only level-1 definitions get a UI entry; higher levels are reached through
            // BuildUnit.Build on an existing piece.
            List<BuildItem> buildItems = Definitions.GetAll<BuildItem>();
            _buildItemsWithLevel1 = new List<BuildItem>();
            for (int i = 0; i < buildItems.Count; i++)
            {
                if (buildItems[i].Level == 1)
                {
                    _buildItemsWithLevel1.Add(buildItems[i]);
                }
            }

            for (int i = 0; i < _buildItemsWithLevel1.Count; i++)
            {
                // Column items get no window here, so no toggle in this manager ever calls
                // GetColumn.
                if (_buildItemsWithLevel1[i].BuildType != BuildType.Column)
                {
                    // Passing false keeps the clone's local layout as authored under the shared
                    // parent.
                    GameObject go = Instantiate(_buildUnitWindow, _buildUnitWindow.transform.parent, false);
                    go.SetActive(true);
                    BuildUnitUI bu = go.GetComponent<BuildUnitUI>();
                    bu.Init(_buildItemsWithLevel1[i].LoadIcon(), _buildItemsWithLevel1[i].Resources);

                    switch (_buildItemsWithLevel1[i].BuildType)
                    {
                        case BuildType.Found:
                            bu.GetToggle().onValueChanged.AddListener(GetFound);
                            break;
                        case BuildType.Wall:
                            bu.GetToggle().onValueChanged.AddListener(GetWall);
                            break;
                        case BuildType.Window:
                            bu.GetToggle().onValueChanged.AddListener(GetWindow);
                            break;
                        case BuildType.Door:
                            bu.GetToggle().onValueChanged.AddListener(GetDoor);
                            break;
                        case BuildType.Column:
                            bu.GetToggle().onValueChanged.AddListener(GetColumn);
                            break;
                        case BuildType.Stair:
                            bu.GetToggle().onValueChanged.AddListener(GetStair);
                            break;
                        case BuildType.HalfWall:
                            bu.GetToggle().onValueChanged.AddListener(GetHalfWall);
                            break;
                        default:
                            break;
                    }
                    // Added after the type listener, so the GUI sound plays on every toggle
                    // change, both on and off.
                    bu.GetToggle().onValueChanged.AddListener(delegate { PlayGUISound(); });
                }
            }
        }

        [ContextMenu("RemoveAll")]
        public void RemoveAll()
        {
            DestroyActual();
        }

        public void GetFound(bool state)
        {
            _buildType = BuildType.Found;
            GetBuild(state);
        }

        public void GetWall(bool state)
        {
            _buildType = BuildType.Wall;
            GetBuild(state);
        }

        public void GetWindow(bool state)
        {
            _buildType = BuildType.Window;
            GetBuild(state);
        }

        public void GetDoor(bool state)
        {
            _buildType = BuildType.Door;
            GetBuild(state);
        }

        public void GetStair(bool state)
        {
            _buildType = BuildType.Stair;
            GetBuild(state);
        }

        public void GetColumn(bool state)
        {
            _buildType = BuildType.Column;
            GetBuild(state);
        }

        public void GetHalfWall(bool state)
        {
            _buildType = BuildType.HalfWall;
            GetBuild(state);
        }

        /// <summary>
        /// Maps the type to a prefab name under Resources "Builds/", e.g. Wall loads
        /// "Builds/WallWoodNew".
        /// </summary>
        public void GetBuild(bool state)
        {
            SetActualRes();
            switch (_buildType)
            {
                case BuildType.Found:
                    StartCoroutine(GetAfterFrame(state, "FoundWoodNew"));
                    break;
                case BuildType.Wall:
                    StartCoroutine(GetAfterFrame(state, "WallWoodNew"));
                    break;
                case BuildType.Window:
                    StartCoroutine(GetAfterFrame(state, "WindowWoodNew"));
                    break;
                case BuildType.Door:
                    StartCoroutine(GetAfterFrame(state, "DoorWoodNew"));
                    break;
                case BuildType.Column:
                    StartCoroutine(GetAfterFrame(state, "ColumnWoodNew"));
                    break;
                case BuildType.Stair:
                    StartCoroutine(GetAfterFrame(state, "StairWoodNew"));
                    break;
                case BuildType.HalfWall:
                    StartCoroutine(GetAfterFrame(state, "HalfWallWoodNew"));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turning off destroys at once, while turning on waits a frame, so an off event from
        /// another toggle in the same frame acts on the old preview and not on the new one.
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
        /// Replays the on-state of child toggles so the preview destroyed in OnDisable is respawned
        /// when the manager is enabled again.
        /// </summary>
        public void SetStartBuild()
        {
            if (enabled == false || gameObject.activeSelf == false)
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

        private void OnDisable()
        {
            DestroyActual();
        }

        /// <summary>
        /// Each saver is looked up in the scene and skipped if absent; only the first instance of
        /// each type found is saved.
        /// </summary>
        public static void SaveBuilds()
        {
            var buildSaver = FindObjectOfType<BuildSaver>();

            if (buildSaver != null)
            {
                buildSaver.Save();
            }

            var furnSaver = FindObjectOfType<FurnSaver>();

            if (furnSaver != null)
            {
                furnSaver.Save();
            }
        }

        private void DestroyActual()
        {
            if (_actualObject != null)
            {
                Destroy(_actualObject);
            }
        }

        /// <summary>
        /// If the prefab is missing, the current preview is left in place; otherwise it is
        /// replaced.
        /// </summary>
        public void InstantiateObject(string path)
        {
            GameObject prefab = Resources.Load<GameObject>("Builds/" + path);
            if (prefab == null)
            {
                return;
            }
            DestroyActual();
            _actualObject = Instantiate(prefab);
        }

        private void Update()
        {
            // Acts only on release of the "Build" button and only while a preview exists.
            if (_actualObject != null && CustomButton.AllButtons["Build"].GetButtonUp())
            {
                BuildUnit build = _actualObject.GetComponent<BuildUnit>();
                // The negated comparison requires stability strictly above the unit's minimum; a
                // value equal to the minimum blocks building.
                if (!(build.GetStability() <= build.GetStabilityUnit().GetMinStability()))
                {
                    // Every cost is checked before anything is removed, so a shortfall deducts
                    // nothing: with a cost of 5 of an item and 4 in the inventory, the notice is
                    // shown and the method returns.
                    foreach (var item in _actualResources)
                    {
                        if (UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Count(item.Key) < item.Value)
                        {
                            // Недостаточно ресурсов
                            HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"));
                            return;
                        }
                    }
                    // Build raises the piece from level 0 and ends its placement coroutine; the
                    // save scheduled next runs two frames later, after the reparenting below.
                    build.Build();
                    SaveAfterFrame();
                    Anal.AnalManager.OnBuild(_actualBuildItem.Id, UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, _actualBuildItem.Id, 1);
                    foreach (var item in _actualResources)
                    {
                        UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Remove(item.Key, item.Value);
                    }
                    // The new parent decides the hierarchy that BuildSaver records, since it
                    // stores each piece's parent BuildUnit ID.
                    _actualObject.transform.SetParent(build.GetStabilityUnit().GetParent());
                    
                    // Clearing the reference first means the DestroyActual inside
                    // InstantiateObject leaves the placed piece alone when the next preview is
                    // spawned.
                    _actualObject = null;
                    GetBuild(true);
                }
            }
        }

        /// <summary>
        /// The coroutine runs on the UnitySharedLogic instance, so it keeps running even if this
        /// manager is disabled or destroyed meanwhile.
        /// </summary>
        public static void SaveAfterFrame()
        {
            UnitySharedLogic.Instance.StartCoroutine(SaveBuildAfterFrame());
        }

        public static IEnumerator SaveBuildAfterFrame()
        {
            yield return null;
            yield return null;
            BuildManager.SaveBuilds();
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
