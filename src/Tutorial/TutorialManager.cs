using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial steps as a state machine, from the step the tutorial module has saved on to
    /// Completed, and records each new step in the module.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Finds the HUD's buttons by their object names and disables, hides or highlights them.
        /// </summary>
        public class ButtonsManager
        {
            private readonly Transform _hudTrans;
            private readonly Dictionary<string, GameObject> _buttons = new Dictionary<string, GameObject>();
            private readonly Dictionary<string, bool> _startActive = new Dictionary<string, bool>();

            public ButtonsManager(Transform hudTrans)
            {
                _hudTrans = hudTrans;
            }

            public GameObject GetButtonObj(string name)
            {
                if (!_buttons.ContainsKey(name))
                {
                    // Inactive children are searched too; the state a button had before the tutorial
                    // touched it is kept for SetToStartingStateAllButtons.
                    var buttonObj = _hudTrans.GetComponentsInChildren<Transform>(true).First(c => c.name == name).gameObject;
                    _buttons.Add(name, buttonObj);
                    _startActive.Add(name, buttonObj.activeSelf);
                }

                return _buttons[name];
            }

            public void DisableButton(string name)
            {
                SetInteractable(name, false);
            }

            public void EnableButton(string name)
            {
                SetInteractable(name, true);
            }

            private void SetInteractable(string name, bool interactable)
            {
                // A CanvasGroup stops every kind of button under it: Button, Toggle and CustomButton.
                var buttonObj = GetButtonObj(name);
                var canvasGroup = buttonObj.GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                    canvasGroup = buttonObj.AddComponent<CanvasGroup>();
                canvasGroup.interactable = interactable;
                canvasGroup.blocksRaycasts = interactable;
            }

            /// <summary>
            /// Cuts the modal blocker's hole over the button, so it is the only control left to press.
            /// </summary>
            public void ActiveButtonOn(string name, float modalBlockKoeff)
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>()
                    .ActivateHole(GetButtonObj(name).GetComponent<RectTransform>(), modalBlockKoeff);
                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            }

            public void ActiveButtonOff()
            {
                SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            }

            public void SetActiveOfButton(string name, bool isActive)
            {
                GetButtonObj(name).SetActive(isActive);
            }

            public void SetToStartingStateAllButtons()
            {
                foreach (var name in _buttons.Keys)
                {
                    EnableButton(name);
                    _buttons[name].SetActive(_startActive[name]);
                }
            }
        }

        /// <summary>
        /// The scene's named places and units (more are added while the tutorial runs), and the
        /// markers shown over targets.
        /// </summary>
        [Serializable]
        public class TargetManager
        {
            [Serializable]
            private class TargetUnit
            {
                public string Name;
                public GameObject TargetObj;
            }

            [SerializeField]
            private List<TargetUnit> _targetUnits;
            [SerializeField]
            private GameObject _targetPref;

            private List<GameObject> _targets = new List<GameObject>();

            public GameObject GetTargetObj(string name)
            {
                return _targetUnits.First(c => c.Name == name).TargetObj;
            }

            public void AddUnit(string name, GameObject obj)
            {
                _targetUnits.Add(new TargetUnit { Name = name, TargetObj = obj });
            }

            public void CreateTarget(Vector3 position, Transform parent)
            {
                _targets.Add(Object.Instantiate(_targetPref, position, Quaternion.identity, parent));
            }

            /// <summary>
            /// Removes the markers only; the named units stay.
            /// </summary>
            public void DeleteAllTargets()
            {
                for (int i = 0; i < _targets.Count; i++)
                {
                    Object.Destroy(_targets[i]);
                }

                _targets.Clear();
            }
        }

        [SerializeField]
        private TargetManager _targetManager;
        [SerializeField]
        private GestureManager _gestureManager;
        [SerializeField]
        private TutorialMessage _tutMessageManager;
        [SerializeField]
        private BorderManager _borderManager;

        public RectTransform FurnRect;
        public RectTransform FurnScrollViewRect;
        public RectTransform BuildingScrollViewRect;
        public RectTransform AccessBuildButtonRect;
        public RectTransform CloseBuildButtonRect;
        public RectTransform BuildButtonRect;
        public RectTransform AttackButtonRect;

        private FiniteStateMachine<TutorialManager, TutorialStep> _fsm;
        private ButtonsManager _buttonsManager;
        private TutorialModule _tutorialModule;

        private void Start()
        {
            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            // A finished tutorial is not entered again: Completed would hand out its quest once more.
            if (_tutorialModule.IsTutorialCompleted())
            {
                DestroyThis();
                return;
            }

            var hud = SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>().transform;
            _buttonsManager = new ButtonsManager(hud);
            // The HUD is made at run time, so the parts of it the steps highlight are found in it here.
            FurnRect = (RectTransform)hud.Find("Building/Panel/FurnsTab");
            FurnScrollViewRect = (RectTransform)hud.Find("Building/Panel/FurnsView");
            BuildingScrollViewRect = (RectTransform)hud.Find("Building/Panel/BuildsView");
            AccessBuildButtonRect = (RectTransform)hud.Find("Building/Panel/Place");
            CloseBuildButtonRect = (RectTransform)hud.Find("Building/Panel/Close");
            BuildButtonRect = (RectTransform)hud.Find("Build");
            AttackButtonRect = (RectTransform)hud.Find("Action");

            _fsm = new FiniteStateMachine<TutorialManager, TutorialStep>(this);
            _fsm.RegisterState(new EyeControl());
            _fsm.RegisterState(new MoveControl());
            _fsm.RegisterState(new MoveControlToChest());
            _fsm.RegisterState(new OpenContainer());
            _fsm.RegisterState(new GetItemsFromContainerStep());
            _fsm.RegisterState(new ItemsEquipingStep());
            _fsm.RegisterState(new CloseInventoryStep());
            _fsm.RegisterState(new OpenCraftForAxe());
            _fsm.RegisterState(new CraftAxeStep());
            _fsm.RegisterState(new CloseCraftAfterAxe());
            _fsm.RegisterState(new ChopStep());
            _fsm.RegisterState(new WarStep());
            _fsm.RegisterState(new OpenPirateContainer());
            _fsm.RegisterState(new GetItemsFromPirateStep());
            _fsm.RegisterState(new BuildStep());
            _fsm.RegisterState(new OpenCraftForBox());
            _fsm.RegisterState(new CraftBox());
            _fsm.RegisterState(new CloseCraftAfterBox());
            _fsm.RegisterState(new BuildChestStep());
            _fsm.RegisterState(new AutoHarvStep());
            _fsm.RegisterState(new CompletedStep());

            ChangeStep(_tutorialModule.GetStep());
        }

        private void Update()
        {
            // Start may have destroyed a finished tutorial's manager without building the machine.
            if (_fsm != null)
                _fsm.Update();
        }

        public void ChangeStep(TutorialStep step)
        {
            // OpenInvetory and ResourceCollection have no step of their own: ItemsEquiping opens the
            // inventory itself and CraftAxe tops up the resources, so the next step takes over.
            if (step == TutorialStep.OpenInvetory || step == TutorialStep.ResourceCollection)
                step++;

            _tutorialModule.SetStep(step);
            _fsm.ChangeState(step);
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }

        public ButtonsManager GetButtonsManager()
        {
            return _buttonsManager;
        }

        public TargetManager GetTargetManager()
        {
            return _targetManager;
        }

        public TutorialMessage GetTutMessageManager()
        {
            return _tutMessageManager;
        }

        public GestureManager GetGestureManager()
        {
            return _gestureManager;
        }

        public BorderManager GetBorderManager()
        {
            return _borderManager;
        }

        public BuildingShower GetBuildingShower()
        {
            return FindObjectOfType<BuildingShower>();
        }
    }
}
