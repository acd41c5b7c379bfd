/*
 * Teaches chopping: the player walks to a choppable object and performs one chop, and then the
 * step moves to War. Enter disables the HUD buttons and the Action button component. It marks
 * every ChopInteraction within 50 units of the player with a floating target and points a looping
 * path and a 2 second forced look at the nearest one. Each Execute frame checks whether the
 * currently selected interaction is a ChopInteraction. If it is, Execute highlights the
 * interaction button and, once the opening look has ended, keeps the view on that object's
 * LookAtTarget. The chop event raises _chopCount, which Execute tests. An intro dialog appears one
 * frame after Enter, and closing it starts the repeating mentor hint cycle.
 */
using System.Collections;
using System.Linq;
using ConcreteClient.Logic.UI;
using CustomInput;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    public class ChopStep : FSMState<TutorialManager, TutorialStep>
    {
        /// <summary>
        /// Raised by Chop on each tutorial chop event. Any value above 0 ends the step on the next
        /// Execute.
        /// </summary>
        private int _chopCount;
        private AbstractInteraction[] _interArray;
        private GameObject _playerObj;
        private bool _startLookDone;
        private GameObject _wayNotifObj;
        private WayNotifier _wayNotif;

        private float _chopDistance = 3f;
        private CustomButton _actionBtn;
        private CanvasGroup _simpleUICanvasGroup;
        private bool _isNear;
        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID
        {
            get { return TutorialStep.Chop; }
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
            _actionBtn = _entity.GetButtonsManager().GetButtonObj("Action").GetComponent<CustomButton>();
            _actionBtn.enabled = false;
            _entity.GetButtonsManager().DisableButton("Raft");
            _playerObj = GameObject.FindGameObjectWithTag("Player");

            ChopInteraction.OnTutorChop += Chop;

            // Takes a snapshot of the interactions stored in AbstractInteraction.Interactions[0],
            // read once on Enter.
            _interArray = Core.Interactions.AbstractInteraction.Interactions[0].Select(c => c.Value).ToArray();

            float distance = float.PositiveInfinity;
            Transform nearTransform = null;
            for (int i = 0; i < _interArray.Length; i++)
            {
                // Null entries get a distance of 0 but are skipped by the next test. Example: chop
                // objects at 12 and 30 units both get markers, and the one at 12 becomes
                // nearTransform; one at 60 units gets neither.
                float newDistance = _interArray[i] == null ? 0f : Vector3.Distance(_interArray[i].transform.position, _playerObj.transform.position);
                if (_interArray[i] == null || newDistance > 50)
                {
                    continue;
                }

                ChopInteraction chopInter = _interArray[i] as ChopInteraction;
                if (chopInter != null)
                {
                    _entity.GetTargetManager().CreateTarget(chopInter.transform.position + Vector3.up * 5, chopInter.transform);

                    if (newDistance < distance)
                    {
                        distance = newDistance;
                        nearTransform = chopInter.transform;
                    }
                }
            }

            _playerObj.GetComponent<FPTargetFinder>().enabled = false;

            InitWay(nearTransform);

            // The view locks onto the nearest chop object until SetNullTarget frees it 2 seconds
            // later.
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(nearTransform);
            _entity.StartCoroutine(SetNullTarget());
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            // The first dialog uses the craftinstrument_after line, and all its callbacks go to
            // DialogOpen. Dismissing it therefore shows the useinstrument intro or hint straight
            // away instead of after 40 seconds.
            _simpleUICanvasGroup.alpha = 0;
            string line1 = GameLocalization.Localize("tutorial_mentor_name2");
            string line2 = GameLocalization.Localize("tutorial_mentor_craftinstrument_after");
            Sprite logo = Resources.Load<Sprite>("Tutorial/amulet");
            SimpleUI.Dialog.Show(line1, line2, logo, null, () => { DialogOpen(); }, () => { DialogOpen(); }, () => { DialogOpen(); });
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            // The step has already exited and its canvas group is gone.
            if (_simpleUICanvasGroup == null)
            {
                return;
            }

            _simpleUICanvasGroup.alpha = 0;
            string line1 = GameLocalization.Localize("tutorial_mentor_name2");
            string line2 = string.Empty;
            // Far from a chop object the text is useinstrument_intro; once one has been selected
            // it is useinstrument_hint.
            line2 = _isNear ? GameLocalization.Localize("tutorial_mentor_useinstrument_hint") : GameLocalization.Localize("tutorial_mentor_useinstrument_intro");
            Sprite logo = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(line1, line2, logo, null, () => { DialogClosed(); }, () => { DialogClosed(); }, () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            // A dismissal that arrives after Exit does nothing here, so no new reminder coroutine
            // starts on the entity once the step is gone.
            if (_simpleUICanvasGroup == null)
            {
                return;
            }

            _simpleUICanvasGroup.alpha = 1;
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            // Each close schedules a reopen 40 seconds later, replacing any earlier pending one.
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            // _startLookDone gates Execute's look control, so the opening 2 second look at the
            // nearest object is not overridden by the per-frame SetLookAtTarget(null).
            _startLookDone = true;
        }

        private void InitWay(Transform target)
        {
            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, target.transform.position, 3f, 10f, loop: true);
        }

        public override void Execute()
        {
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);

            // The cast result is tested as a Unity object, so the branch runs only when the
            // selected interaction is a live ChopInteraction.
            if (AbstractInteraction.CurrentSelected != null && (AbstractInteraction.CurrentSelected as ChopInteraction))
            {
                // The first time a chop object is selected, _isNear flips and the dialog reopens
                // with the useinstrument hint.
                if (!_isNear)
                {
                    _isNear = true;
                    DialogOpen();
                }

                if (_startLookDone)
                {
                    _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget((AbstractInteraction.CurrentSelected as ChopInteraction).LookAtTarget);
                }

                // The Interaction button is highlighted only while a chop object is selected.
                // Otherwise ActiveButtonOff clears it each frame.
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 1f);
            }
            else
            {
                if (_startLookDone)
                {
                    _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
                }

                _entity.GetButtonsManager().ActiveButtonOff();
            }

            // One chop is enough: Chop moves _chopCount from 0 to 1, and this test then changes
            // the step to War.
            if (_chopCount > 0)
            {
                _entity.ChangeStep(TutorialStep.War);
            }
        }

        public override void Exit()
        {
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _entity.GetTutMessageManager().Hide();
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            // Enter turned this CustomButton component off; it is turned back on here so later
            // steps get a working Action button.
            _actionBtn.enabled = true;
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            ChopInteraction.OnTutorChop -= Chop;
            FirstPersonControl.IsLockMove = false;
            Object.Destroy(_wayNotifObj);

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            Object.Destroy(_simpleUICanvasGroup);
            // Nulling the destroyed canvas group is what makes DialogOpen and DialogClosed return
            // early for dialog callbacks that fire after the step has ended.
            _simpleUICanvasGroup = null;
        }

        private void Chop()
        {
            _chopCount++;
        }
    }
}
