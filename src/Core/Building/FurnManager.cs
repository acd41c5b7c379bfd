/*
 * Drives the furniture placement panel. Start creates one toggle entry per FurnituresItems
 * definition. Turning a toggle on loads that furniture's prefab from Resources as the single
 * preview held in _actualObject. Each frame, Update refreshes the entries from inventory counts.
 * When the Build button is released, it checks the recipe limit and the preview, then builds,
 * consumes one item, records a statistic, clears the toggles and saves two frames later. Disabling
 * the component destroys the preview, and enabling it replays any toggle that is still on.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Interactions.Concrete;
using DarkTonic.MasterAudio;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using TMPro;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

using ConcreteSharedLogic.Modules;

namespace Core.Building
{
    public class FurnManager : MonoBehaviour
    {
        [SerializeField] private GameObject _furnUnitWindow;
        [SerializeField] private GameObject _rotateButton;
        
        [SerializeField] private Text _aboutBuildingLimits;
        [SerializeField] private GameObject _aboutLimitsObject;
        private GameObject _actualObject;

        /// <summary>
        /// _furnUnits runs parallel to _furnItems: entry i shows item i's icon and id.
        /// </summary>
        private FurnUnitUI[] _furnUnits;
        private FurnituresItems _actualItem;
        private List<FurnituresItems> _furnItems;
        private TextMeshProUGUI _textMeshPro;
        private FurnitureModule _furnitureModule;

        #region Init

        private void OnEnable()
        {
            // OnDisable destroyed the preview, so toggles that are still on are re-fired to
            // rebuild it.
            SetStartBuild();
            _rotateButton.SetActive(true);
        }

        private void OnDisable()
        {
            DestroyActual();
            _rotateButton.SetActive(false);
        }

        private void Start()
        {
            _textMeshPro = GetComponentInChildren<TextMeshProUGUI>(true);
            _furnItems = Definitions.GetAll<FurnituresItems>();
            _furnUnits = new FurnUnitUI[_furnItems.Count];
            for (int i = 0; i < _furnItems.Count; i++)
            {
                // Each copy is created beside the template under the same parent and activated
                // explicitly.
                var item = Instantiate(_furnUnitWindow, _furnUnitWindow.transform.parent, false);
                item.SetActive(true);
                var furnUnit = item.GetComponent<FurnUnitUI>();
                furnUnit.Init(_furnItems[i].LoadIcon()); 
                furnUnit.GetToggle().onValueChanged.RemoveAllListeners();
                // The id goes into a fresh local so each lambda captures its own item's id rather
                // than the shared loop index.
                string id = _furnItems[i].Id;
                furnUnit.GetToggle().onValueChanged.AddListener((bool b) =>
                {
                    GetFurniture(b, id);
                });
                furnUnit.GetToggle().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(a => PlayGUISound()));
                furnUnit.SetID(id);
                _furnUnits[i] = furnUnit;
            }
            _aboutLimitsObject.SetActive(false);
            // SetArray hides entries the player owns none of; Update then keeps them in sync every
            // frame.
            SetArray();
            _furnitureModule = UnitySharedLogic.Instance.SharedLogic.Get<FurnitureModule>();
        }
        
        [ContextMenu("SetArray")]
        private void SetArray()
        {
            for (int i = 0; i < _furnUnits.Length; i++)
            {
                var count = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(_furnUnits[i].GetID());
                _furnUnits[i].gameObject.SetActive(count > 0);
            }
        }

        public void GetFurniture(bool state, string id)
        {
            if (state)
            {
                InstantiateObject(id);
                _actualItem = Definitions.Get<FurnituresItems>(id);
            }
            else
            {
                // Turning any toggle off removes the current preview, whichever item it belongs
                // to.
                RemoveAll();
            }
        }

        [ContextMenu("RemoveAll")]
        public void RemoveAll()
        {
            DestroyActual();
        }

        private void DestroyActual()
        {
            if (_actualObject != null)
            {
                Destroy(_actualObject);
                // The limits panel is hidden only when a preview actually existed.
                _aboutLimitsObject.SetActive(false);
            }
        }

        public void InstantiateObject(string path)
        {
            // Prefabs are found by id under Resources/Furnitures, so the id must match the prefab
            // name.
            GameObject furnitur = Resources.Load<GameObject>("Furnitures/" + path);
            if (furnitur != null)
            {
                // The old preview is destroyed only after the new prefab is found, so an unknown
                // id leaves the current preview in place.
                DestroyActual();
                _actualObject = Instantiate(furnitur);
                var furnUnit = _actualObject.GetComponentInChildren<FurnUnit>(true);
                furnUnit.enabled = true;
                furnUnit.SetID(path);
                _actualObject.GetComponentInChildren<BoxCollider>(true).enabled = false;
                SetTextInformation(furnUnit);
            }
        }

        public void SetStartBuild()
        {
            // activeSelf checks only this object, not its parents.
            if (!this.enabled || !gameObject.activeSelf)
                return;
            var toggles = GetComponentsInChildren<Toggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].isOn)
                {
                    // Invoking with true rebuilds the preview for the selected entry without
                    // toggling it, and it also runs the sound listener.
                    toggles[i].onValueChanged.Invoke(true);
                }
            }
        }

        private void Update()
        {
            bool allOff = true;
            for (int i = 0; i < _furnUnits.Length; i++)
            {
                var count = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(_furnUnits[i].GetID());
                var state = count >= 1;
                _furnUnits[i].SetActive(state);
                _furnUnits[i].SetCount(count);
                if (state) allOff = false;
            }

            // The empty-inventory message also shows when there are no furniture definitions at
            // all.
            if (allOff)
            {
                _textMeshPro.text = GameLocalization.Localize("buildingUI_noFurnInInventory");
            }
            else
            {
                _textMeshPro.text = string.Empty;
            }

            if (_actualObject == null)
                return;
            // GetButtonUp reacts once, when the button is released.
            if (CustomInput.CustomButton.AllButtons["Build"].GetButtonUp())
            {
                var furnUnit = _actualObject.GetComponent<FurnUnit>();
                // furnitureId actually holds how many containers of this type already exist. With
                // a limit of 3 and 3 placed, the build is refused. A limit of -1 means unlimited.
                var furnitureId = _furnitureModule.GetContainersCount(furnUnit.GetFurnIDByte());
                var limit = Definitions.GetAll<CraftRecipe>().Find(x => x.ProductId == furnUnit.GetID()).Limit;
                if (limit != -1 && furnitureId >= limit)
                {
                    HUDView.Notify(GameLocalization.Localize("BuildingUI_LimitReached"));
                    return;
                }

                // Building needs GetCorrect to be true and at least one of the item in the
                // inventory.
                if (furnUnit.GetCorrect() &&
                    UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(furnUnit.GetID()) >= 1)
                {
                    var item = _actualItem;
                    furnUnit.Build(item);
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                        .StoreStatitic(ActionType.Build, furnUnit.GetID(), 1);
                    furnUnit.enabled = false;
                    _aboutLimitsObject.SetActive(false);
                    UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Remove(furnUnit.GetID(), 1);
                    // _actualObject is cleared before the toggles are switched off. Their off
                    // callbacks call RemoveAll, which would otherwise destroy the object just
                    // built.
                    _actualObject = null;
                    var toggles = GetComponentsInChildren<Toggle>();
                    for (int i = 0; i < toggles.Length; i++)
                    {
                        if (toggles[i].isOn)
                        {
                            toggles[i].isOn = false;
                        }
                    }

                    // Saving happens two frames after the build rather than inside this Update.
                    StartCoroutine(SaveBuildAfterFrame());
                }
            }
        }

        private void SetTextInformation(FurnUnit actualBuilding)
        {
            var floor = Definitions.Get<FurnituresItems>(actualBuilding.GetID()).Floor;
            string key = string.Empty;
            string keyCount = "building_count_limit";
            // The number of this type already placed. With a limit of 5 and 2 placed, the format
            // string receives (5, 2).
            int currentFurnCount = _furnitureModule.GetContainersCount(actualBuilding.GetFurnIDByte());
            int count = Definitions.GetAll<CraftRecipe>().Find(x => x.ProductId == actualBuilding.GetID()).Limit;
            Debug.Log(floor + "   " + count);
            // The panel shows only when the recipe has a limit; for -1 the text is still set, but
            // the panel stays hidden.
            _aboutLimitsObject.SetActive(count != -1);
            // The floor tier goes into the key, so floor 2 gives "canBuild_on_tier2_floor".
            key = $"canBuild_on_tier{floor}_floor";
            // ?? keeps the text non-null if Localize returns null.
            _aboutBuildingLimits.text = GameLocalization.Localize(key) ?? "";
            if (count != -1)
            {
                var keyString = GameLocalization.Localize(keyCount);
                _aboutBuildingLimits.text = _aboutBuildingLimits.text + "\n" + string.Format(keyString, count, currentFurnCount);
            }
        }

        private IEnumerator SaveBuildAfterFrame()
        {
            yield return null;
            yield return null;
            BuildManager.SaveBuilds();
        }

        #endregion
        
        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
