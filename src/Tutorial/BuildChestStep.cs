/*
 * Runs the tutorial stage in which the player places a wooden box from the furniture category of
 * the building UI. Enter locks movement, disables most HUD buttons, makes sure there is one box in
 * the inventory and subscribes AddCount to the furniture tutorial-build event, which raises a
 * shared per-step counter. Each Execute frame reads the building UI state and that counter, then
 * cuts a hole in a modal blocker over the control the player should press next. The step moves on
 * to AutoHarvest once the panel is hidden and at least one box has been counted. A mentor dialog
 * opens one frame after Enter and reopens 40 seconds after each close, until Exit stops the timer
 * and removes the canvas group used to fade the rest of the UI.
 */
using System.Collections;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    public class BuildChestStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;

        private Toggle _boxToggle;
        private RectTransform _boxRectTrans;

        private Toggle _furnCategoryToggle;

        private FirstPersonControl _playerInput;
        private CanvasGroup _simpleUICanvasGroup;
        /// <summary>
        /// Holds the pending reminder coroutine so that DialogClosed and Exit can stop it. It stays
        /// null until the first dialog has been closed.
        /// </summary>
        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID
        {
            get { return TutorialStep.BuildChest; }
        }

        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_Chest");

            // The player's FPTargetFinder stays off for the whole step, and Exit switches it back
            // on.
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerInput = _playerObj.GetComponent<FirstPersonControl>();

            // A box is granted only when the player owns none. A player who already has boxes
            // keeps the same count, and the build panel always has a box to place.
            if (UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("furniture_box_wood") <= 0)
            {
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("furniture_box_wood", 1, 0, 1.0f);
            }

            // Each furniture tutorial build calls AddCount, which raises the TutorialModule
            // counter for BuildChest that Execute tests with >= 1. Exit removes this handler.
            FurnUnit.OnTutorBuild += AddCount;
            FirstPersonControl.IsLockMove = true;
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            // This CanvasGroup on the SimpleUI root lets DialogOpen fade the whole UI to alpha 0
            // while the mentor speaks, and lets DialogClosed restore it to 1. Exit destroys the
            // component.
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            DialogOpen();
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            string line1 = GameLocalization.Localize("tutorial_mentor_name2");
            string line2 = GameLocalization.Localize("tutorial_mentor_craftchest_hint");
            Sprite logo = Resources.Load<Sprite>("Tutorial/amulet");

            // All three callbacks go to DialogClosed, so however the dialog is dismissed, the UI
            // comes back and the 40 second reminder is armed again.
            Dialog.Show(line1, line2, logo, null, () => { DialogClosed(); }, () => { DialogClosed(); }, () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            // The previous timer is stopped before a new one starts, so at most one reminder is
            // pending. Without this, repeated closes would stack several reopen coroutines.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // The step is done when the panel is closed and at least one box has been built. If
            // the panel is hidden with a counter of 0, the code falls through to highlight the
            // button that opens the building UI.
            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Hide
                && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 1)
            {
                _entity.ChangeStep(TutorialStep.AutoHarvest);
                return;
            }

            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Show)
            {
                // Holes follow progress: first the furniture tab, then the box entry once the tab
                // toggle is on, then the confirm button once the box toggle is on, and finally the
                // close button after a build.
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.FurnRect, 1f);

                if (_boxRectTrans == null)
                {
                    // The box is the second child of the furniture list content. Until that
                    // content has at least two children, nothing is cached and the lookup is tried
                    // again next frame.
                    if (_entity.FurnScrollViewRect.GetChild(1).GetChild(0).childCount >= 2)
                    {
                        _boxRectTrans = _entity.FurnScrollViewRect.GetChild(1).GetChild(0).GetChild(1).GetComponent<RectTransform>();
                        _boxToggle = _boxRectTrans.GetComponentInChildren<Toggle>();
                        _furnCategoryToggle = _entity.FurnRect.GetComponentInChildren<Toggle>(true);
                    }

                    // Returns even right after caching, so the blocker is not shown this frame and
                    // the later holes start on the next one.
                    return;
                }

                if (_furnCategoryToggle.isOn)
                {
                    SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_boxRectTrans, 1f);

                    if (_boxToggle.isOn)
                    {
                        SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.AccessBuildButtonRect, 1f);
                        // Once the box is selected, the player's view is steered at the
                        // BuildingPlace_Chest target.
                        _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);
                    }
                }

                if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 1)
                {
                    // After one counted build, the close button is exposed so the player can shut
                    // the panel and meet the exit test at the top.
                    SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.CloseBuildButtonRect, 1f);
                }
            }
            else
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect, 1f);
            }

            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _entity.GetTutMessageManager().Hide();
            FurnUnit.OnTutorBuild -= AddCount;
            _entity.GetBorderManager().SetupBorders(TutorialStep.Completed);
            FirstPersonControl.IsLockMove = false;

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            Object.Destroy(_simpleUICanvasGroup);
        }

        /// <summary>
        /// Called once per furniture tutorial build. The counter lives in TutorialModule, so its
        /// value is what Execute reads through GetTutorialStepCounter(StateID).
        /// </summary>
        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }
    }
}
