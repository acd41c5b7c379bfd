/*
 * Guides the player to walk up to the start chest. Enter keeps the other HUD buttons disabled and
 * places a target marker above the chest. It also turns the camera toward the chest for two
 * seconds and spawns a WayNotifier pointing from the player to it. Execute only checks distance
 * and moves to OpenContainer within 3.5 units. The mentor dialog follows the movement step's
 * pattern: a CanvasGroup added one frame after Enter fades the SimpleUI object while the dialog is
 * open, and each close schedules a reopen after 40 seconds. Exit removes the marker, the notifier
 * and the CanvasGroup and gives camera control back.
 */
using Core.Character.FirstPersonHands;
using ConcreteClient.Logic.UI;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;

using UI.PlayerControls;

namespace Tutorial
{
    using System.Collections;
    using UnityEngine;

    public class MoveControlToChest : FSM.FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.MoveControlToChest;

        /// <summary>
        /// Distance at which the step hands over to OpenContainer. That step returns here only
        /// beyond 4 units, so standing between 3.5 and 4 does not flip the two steps back and
        /// forth.
        /// </summary>
        private float _targetDistance = 3.5f;

        private GameObject _playerObj;
        private Vector3 _chestPos;

        private GameObject _wayNotifObj;
        private WayNotifier _wayNotif;

        private CanvasGroup _simpleUICanvasGroup;

        
        private IEnumerator _openDialogAfterDelay;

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
            _entity.GetButtonsManager().DisableButton("Interaction");
            _entity.GetButtonsManager().DisableButton("Raft");

            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomJoyStick>().SetNewType(2);


            _playerObj = GameObject.FindGameObjectWithTag("Player");

            _chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;

            // The marker sits 2 units above the chest position.
            _entity.GetTargetManager().CreateTarget(_chestPos + Vector3.up * 2, null);
            
            // The target finder stays off while the look target is forced. SetNullTarget turns it
            // back on after 2 seconds.
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerObj.GetComponent<FirstPersonControl>()
                .SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("StartChest").transform);
            _entity.StartCoroutine(SetNullTarget());

            _wayNotifObj = GameObject.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            
            // The way is drawn from the player's position at the moment Enter runs.
            _wayNotif.ShowWay(_playerObj.transform.position, _chestPos, 3, 10, true);

            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.gameObject.AddComponent<CanvasGroup>();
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
            
            var dialogName = GameLocalization.Localize("tutorial_mentor_name1");
            var dialogText = GameLocalization.Localize("tutorial_mentor_look_after");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/chest");
            
            // DialogClosed handles all three callbacks, so any way of closing the dialog restores
            // the UI and schedules a reopen.
            Dialog.Show(dialogName, dialogText, dialogIcon, null, DialogClosed, DialogClosed, DialogClosed);
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            
            // Stopping the earlier handle keeps only one reopen pending.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }
        
        IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2f);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
        }

        public override void Execute()
        {
            if (Vector3.Distance(_playerObj.transform.position, _chestPos) < _targetDistance)
            {
                _entity.ChangeStep(TutorialStep.OpenContainer);
            }
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomJoyStick>()
                .SetNewType(0);
            // The look target and target finder are restored here too, because the step may end
            // before SetNullTarget's two seconds have passed.
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            
            // Destroys the notifier instance created in Enter.
            GameObject.Destroy(_wayNotifObj);

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            GameObject.Destroy(_simpleUICanvasGroup);
        }
    }
}
