/*
 * Guides the player to a building spot and has them place four pieces from the building UI, then
 * moves on to OpenCraftForBox. Enter disables the HUD buttons, including Build, and spawns a
 * looping path indicator from the player to BuildingPlace_0. It also steers the view at that spot
 * for two seconds and subscribes AddCount to the building tutorial event, which raises the step's
 * shared counter. Each Execute frame checks the player's distance to the spot. Within 1.5 units it
 * locks the player onto the spot, tops up wood, enables Build and moves the modal blocker hole
 * through the build button, the building item and the confirm button. At the same time it aims the
 * view at BuildingPlace_1 to 4 in an order chosen by the counter. Outside that radius it frees
 * movement and hides the blocker. The mentor dialog starts only while the counter is below 4, and
 * its text switches from intro to hint once the player has arrived.
 */
using System.Collections;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using ConcreteClient.Logic.UI;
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
    public class BuildStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;
        private GameObject _wayNotifObj;
        private WayNotifier _wayNotif;

        private Toggle _foundToggle;
        private RectTransform _foundRectTrans;

        private FirstPersonControl _playerInput;
        private PlayerInventoryModule _playerInvenoryModule;
        /// <summary>
        /// Set once, when the player first comes within 1.5 units of the spot. It picks the dialog
        /// text and is never cleared.
        /// </summary>
        private bool _isNear;
        private CanvasGroup _simpleUICanvasGroup;
        private IEnumerator _openDialogAfterDelay;

        /// <summary>
        /// These four extra spots become look targets in the order first, fourth, third, second as
        /// the counter goes 0, 1, 2, 3.
        /// </summary>
        private Transform _firstPlace;
        private Transform _secondPlace;
        private Transform _thirdPlace;
        private Transform _fourthPlace;

        public override TutorialStep StateID
        {
            get { return TutorialStep.Build; }
        }

        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            BuildUnit.OnTutorBuild += AddCount;

            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_0");

            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            // The path runs from where the player stands on entry to the building place. It keeps
            // looping until Exit destroys its object.
            _wayNotif.ShowWay(_playerObj.transform.position, _buildingPlaceObj.transform.position, 3f, 10f, loop: true);

            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerInput = _playerObj.GetComponent<FirstPersonControl>();

            // Places a marker 4 units above the spot. Execute deletes all targets once the player
            // arrives.
            _entity.GetTargetManager().CreateTarget(_buildingPlaceObj.transform.position + Vector3.up * 4, _buildingPlaceObj.transform);
            _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);
            // SetNullTarget releases the forced look after 2 seconds, so the player can turn
            // freely while walking over.
            _entity.StartCoroutine(SetNullTarget());

            _playerInvenoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

            _firstPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_1").transform;
            _secondPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_2").transform;
            _thirdPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_3").transform;
            _fourthPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_4").transform;

            // On re-entry with four builds already counted, the dialog is skipped. No canvas group
            // is added and no reminder timer starts.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) < 4)
            {
                _entity.StartCoroutine(InitDialogsAfterFrame());
            }
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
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
            string line2 = string.Empty;
            // Far from the spot the text is building_intro, and near it is building_hint. Execute
            // calls DialogOpen as soon as _isNear flips, so the hint appears at once rather than
            // after the 40 second wait.
            line2 = _isNear ? GameLocalization.Localize("tutorial_mentor_building_hint") : GameLocalization.Localize("tutorial_mentor_building_intro");
            Sprite logo = Resources.Load<Sprite>("Tutorial/amulet");

            Dialog.Show(line1, line2, logo, null, () => { DialogClosed(); }, () => { DialogClosed(); }, () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            // The running reminder is stopped before the new one starts, so only one 40 second
            // reopen is ever pending.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
        }

        public override void Execute()
        {
            // Four counted builds with the panel closed finish the step. The player is snapped
            // onto the spot once more before changing to OpenCraftForBox.
            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Hide
                && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 4)
            {
                _playerObj.transform.position = _buildingPlaceObj.transform.position;
                _entity.ChangeStep(TutorialStep.OpenCraftForBox);
                return;
            }

            // Example: a player 1.2 units away is moved to the exact spot position and locked. The
            // distance is then 0, so this branch keeps running every frame while the step lasts.
            if (Vector3.Distance(_playerObj.transform.position, _buildingPlaceObj.transform.position) < 1.5f)
            {
                if (!_isNear)
                {
                    _isNear = true;
                    DialogOpen();
                }

                FirstPersonControl.IsLockMove = true;
                _playerObj.transform.position = _buildingPlaceObj.transform.position;
                // Keeps at least one res_wood for the next build. With 0 wood it adds 1; with 1 or
                // more nothing changes.
                if (_playerInvenoryModule.Count("res_wood") < 1)
                {
                    _playerInvenoryModule.Add("res_wood", 1, 0, 1.0f);
                }

                _entity.GetButtonsManager().EnableButton("Build");
                _entity.GetTargetManager().DeleteAllTargets();

                if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Show)
                {
                    if (_foundRectTrans == null)
                    {
                        // The building item is child 1 of the content under child 0. The code
                        // returns each frame until that content has at least two entries, then
                        // caches the item and its toggle.
                        if (_entity.BuildingScrollViewRect.GetChild(0).GetChild(0).childCount >= 2)
                        {
                            _foundRectTrans = _entity.BuildingScrollViewRect.GetChild(0).GetChild(0).GetChild(1).GetComponent<RectTransform>();
                            _foundToggle = _foundRectTrans.GetComponentInChildren<Toggle>();
                        }

                        return;
                    }

                    // Until the item's toggle is on, only that item is exposed.
                    if (!_foundToggle.isOn)
                    {
                        SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_foundRectTrans, 1f);
                        SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                    }
                    else
                    {
                        int tutorialStepCounter = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID);
                        // Counter to look target: 0 gives BuildingPlace_1, 1 gives
                        // BuildingPlace_4, 2 gives BuildingPlace_3, and 3 gives BuildingPlace_2.
                        // At 4 no case matches, so the target set earlier stays.
                        switch (tutorialStepCounter)
                        {
                            case 0:
                                _playerInput.SetLookAtTarget(_firstPlace);
                                break;
                            case 1:
                                _playerInput.SetLookAtTarget(_fourthPlace);
                                break;
                            case 2:
                                _playerInput.SetLookAtTarget(_thirdPlace);
                                break;
                            case 3:
                                _playerInput.SetLookAtTarget(_secondPlace);
                                break;
                        }

                        SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.AccessBuildButtonRect, 1f);
                        SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                        // At counter 4 a further hole call targets the close button. This lets the
                        // player shut the panel and meet the exit check at the top of Execute.
                        if (tutorialStepCounter == 4)
                        {
                            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.CloseBuildButtonRect, 1f);
                            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                        }
                    }
                }
                else
                {
                    SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect, 1f);
                    SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                }
            }
            else
            {
                // Out of range: movement is unlocked and the blocker is hidden. The Build button
                // stays enabled once the spot has been reached.
                FirstPersonControl.IsLockMove = false;
                SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            }
        }

        /// <summary>
        /// Runs once per building tutorial build event, while Enter's subscription lasts until
        /// Exit.
        /// </summary>
        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            BuildUnit.OnTutorBuild -= AddCount;
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            Object.Destroy(_wayNotifObj);
            // IsLockMove is static, so it is reset here; otherwise the next step would inherit the
            // lock set while the player stood on the spot.
            FirstPersonControl.IsLockMove = false;

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            Object.Destroy(_simpleUICanvasGroup);
        }
    }
}
