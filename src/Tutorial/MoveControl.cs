/*
 * Teaches joystick movement as a tutorial state on TutorialManager. Enter disables the other HUD
 * buttons, shows the move hole and records where the move gesture should appear. One frame later a
 * CanvasGroup is added to the SimpleUI object so the mentor dialog can fade the rest of the UI.
 * Each Execute accumulates stick deflection over time and switches to MoveControlToChest once it
 * passes the threshold, showing the gesture only while the stick is idle. Closing the dialog
 * schedules it to reopen after 40 seconds, until Exit stops that coroutine, restores the buttons
 * and destroys the CanvasGroup.
 */
using CustomInput;

using SharedLogic.ConcreteSharedLogic.src.Modules;

using SimpleUI;

using UI.PlayerControls;


using UnityEngine.UI;

namespace Tutorial 
{ 
    using System.Collections;
    using UnityEngine;

    [System.Serializable]
    public class MoveControl : FSM.FSMState<TutorialManager, TutorialStep>
    {
        
        public override TutorialStep StateID => TutorialStep.MoveControl;

        /// <summary>
        /// Threshold for the accumulated input in Execute.
        /// </summary>
        private float _changeTargetTime = 1.0f;
        private float _changeTargetTempTime = 0f;
        
        private GameObject _playerObj;
        private Core.Interactions.InteractionDetector _playerInteractionDetector;
        private bool _isPlayerCatchChest = false;

        private Vector3 _gesturePos;
        private Vector3 _chestPos;

        private CanvasGroup _simpleUICanvasGroup;

        
        /// <summary>
        /// Handle of the pending 40-second reopen. It is kept so the reopen can be stopped before a
        /// new one starts or when the step exits.
        /// </summary>
        private IEnumerator _openDialogAfterDelay;

        public override void Enter()
        {        
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Interaction");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            // The joystick is put into type 2 for this step, and Exit sets it back to 0.
            _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomJoyStick>().SetNewType(2);

            _playerObj = GameObject.FindGameObjectWithTag("Player");
            
            var backgroundPos = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetChild(0).localPosition;
            var handlerPos = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetChild(0).GetChild(0)
                .localPosition;
            
            // Sum of the background's and handle's local positions, used as the gesture position.
            // Example: a background at (120, 90, 0) and a handle at (0, 0, 0) give (120, 90, 0).
            _gesturePos = backgroundPos + handlerPos;

           
            _chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;

            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<HUDView>().TutorMoveHole.gameObject.SetActive(true);

            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            // Waits one frame so the CanvasGroup is added and the dialog opened only after Enter
            // has returned.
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
            
            // With alpha 0 on the CanvasGroup, every graphic under the SimpleUI object is hidden
            // while the dialog shows.
            _simpleUICanvasGroup.alpha = 0;
            
            var dialogName = GameLocalization.Localize("tutorial_mentor_name1");
            var dialogText = GameLocalization.Localize("tutorial_mentor_move_intro");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/chest");
            
            // DialogClosed is passed for all three callbacks. However the dialog ends, the UI is
            // restored and a reopen is scheduled.
            Dialog.Show(dialogName, dialogText, dialogIcon, null, DialogClosed, DialogClosed, DialogClosed);
        }

        private void DialogClosed()
        {
            // The step has already exited and its canvas group is gone.
            if (_simpleUICanvasGroup == null)
            {
                return;
            }

            _simpleUICanvasGroup.alpha = 1;
            
            // Stopping the previous handle keeps at most one reopen pending.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }
        
        public override void Execute()
        {
            float dist = Vector3.Distance(_playerObj.transform.position, _chestPos);

            bool isGestureOnScene = _entity.GetGestureManager().IsGestureOnScene();

            float vAxis = Mathf.Abs(CustomAxis.AllAxis["Vertical"].GetAxisValue());
            float hAxis = Mathf.Abs(CustomAxis.AllAxis["Horizontal"].GetAxisValue());
            
            bool isPlayerMoving = vAxis + hAxis > 0.2f;
            
            // Progress grows per second by the summed absolute axis values. Full deflection on one
            // axis (1.0) fills the 1-second threshold in about one second, and a half push (0.5)
            // takes about two. Input below the 0.2 moving threshold still adds progress.
            _changeTargetTempTime += Time.deltaTime * (vAxis + hAxis);

            if (_changeTargetTempTime > _changeTargetTime)
            {
                _entity.ChangeStep(TutorialStep.MoveControlToChest);
            }

            // The gesture is created only when none is on the scene, so it is not spawned again
            // every idle frame. Any movement removes it.
            if (!isPlayerMoving)
            {
                if (!isGestureOnScene)
                {
                    _entity.GetGestureManager().CreateGesture(GestureManager.GestureType.Move, _gesturePos);
                }
            }
            else
            {
                _entity.GetGestureManager().DeleteGesture();
            }
            
        }

        public override void Exit()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<HUDView>().TutorMoveHole.gameObject.SetActive(false);
            
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomJoyStick>()
                .SetNewType(0);
            
            // Stops a scheduled reopen so the dialog does not come back after the step has ended.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            GameObject.Destroy(_simpleUICanvasGroup);
            _simpleUICanvasGroup = null;
        }
    }
}
