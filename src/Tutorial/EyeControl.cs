/*
 * First tutorial step, which teaches looking around. Enter disables every other HUD button and
 * hides the joystick. It shows a swipe gesture, locks movement, reveals the eye hole and opens a
 * mentor dialog while the rest of SimpleUI is faded out through an added CanvasGroup. Closing the
 * dialog restores the UI and schedules it to reopen after 40 seconds. Execute adds up look-input
 * movement and switches to MoveControl once it passes a threshold. Exit reverses all of this and
 * removes the CanvasGroup.
 */
using System;
using System.Collections;
using Core.Character.FirstPersonHands;
using CustomInput;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace Tutorial
{
    [Serializable]
    public class EyeControl : FSMState<TutorialManager, TutorialStep>
    {
        /// <summary>
        /// Threshold for the accumulated look input; Execute compares the running sum against it.
        /// </summary>
        private float _neededSumOfMovement = 0.635f;
        private float _tempSumOfMovement;
        private CanvasGroup _simpleUICanvasGroup;
        /// <summary>
        /// Holds the pending reopen coroutine so it can be stopped, either before a new one starts
        /// or on Exit.
        /// </summary>
        private IEnumerator _openDialogAfterDelay;
        public override TutorialStep StateID => TutorialStep.EyeСontrol;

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
            _entity.GetButtonsManager().DisableButton("Interaction");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", false);

            // The gesture is placed a quarter of the screen width right of the gesture manager's
            // origin.
            _entity.GetGestureManager().CreateGesture(GestureManager.GestureType.Swipe, new Vector2(Screen.width * 0.25f, 0));

            FirstPersonControl.IsLockMove = true;
            SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>().TutorEyeHole.gameObject.SetActive(true);
            
            // A CanvasGroup is added to the SimpleUI root so the whole UI can be faded to alpha 0
            // while the dialog is up. Exit destroys it.
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            DialogOpen();
        }

        IEnumerator OpenDialogAfterDelay()
        {
            // After 40 seconds the dialog opens again, repeating until the step ends.
            yield return new WaitForSeconds(40);
            DialogOpen();
        }

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            string nameText = "tutorial_mentor_name1".Localize();
            string text = "tutorial_mentor_look_intro".Localize();
            var sprite = Resources.Load<Sprite>("Tutorial/chest");
            Dialog.Show(nameText, text, sprite,
                null, () => DialogClosed(), () =>  DialogClosed(), () => DialogClosed());
        }

        private void DialogClosed()
        {
            // The step has already exited and its canvas group is gone.
            if (_simpleUICanvasGroup == null)
                return;

            _simpleUICanvasGroup.alpha = 1;
            // Stopping the previous coroutine first keeps at most one reopen timer running when
            // the dialog is closed several times.
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            _openDialogAfterDelay = OpenDialogAfterDelay();
            _entity.StartCoroutine(_openDialogAfterDelay);
        }
        
        public override void Execute()
        {
             // Absolute X and Y axis values are scaled by frame time and summed. For example, an X
             // value of 0.5 at 60 fps adds about 0.0083 per frame, so about 77 frames pass before
             // the sum exceeds 0.635.
             _tempSumOfMovement += Mathf.Abs(CustomAxis.AllAxis["Mouse X"].GetAxisValue()) * Time.deltaTime;
                _tempSumOfMovement += Mathf.Abs(CustomAxis.AllAxis["Mouse Y"].GetAxisValue()) * Time.deltaTime;
                
            if (_tempSumOfMovement > _neededSumOfMovement)
                _entity.ChangeStep(TutorialStep.MoveControl);
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>().TutorEyeHole.gameObject.SetActive(false);
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            FirstPersonControl.IsLockMove = false;
            // Alpha is restored before the group is destroyed, so the UI is visible again even if
            // it was faded out.
            _simpleUICanvasGroup.alpha = 1;
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            // Setting the field to null afterwards is what DialogClosed checks for, so a late
            // dialog callback returns early.
            UnityEngine.Object.Destroy(_simpleUICanvasGroup);
            _simpleUICanvasGroup = null;
        }
    }
}
