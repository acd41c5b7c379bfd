/*
 * Runs the auto-harvest tutorial step, which teaches the player to turn on the automatic
 * harvester, counts chops and pickups while it runs, and then ends the tutorial. Enter hooks the
 * interaction callbacks and, one frame later, shows a lead-in dialog. Closing that dialog opens
 * the intro dialog with the rest of the UI faded out. Each time the intro is closed, it is
 * scheduled to reappear 40 seconds later. Execute finishes the step after three counted harvests,
 * or when the player releases auto-harvest or moves, and closing the last dialog switches the
 * tutorial to Completed.
 */
using UnityEngine;
using Core.Character.InputSpace;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using System.Collections;
using ConcreteSharedLogic.src;
using Core.Interactions.Concrete;
using UI.PlayerControls;

namespace Tutorial
{
    public class AutoHarvStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.AutoHarvest;
        
        /// <summary>
        /// Found in Enter on the object tagged Player, inactive children included; Execute reads
        /// its enabled flag as whether auto-harvest is on.
        /// </summary>
        private PlayerAutoHarvester _playerHarvester;
        private CanvasGroup _simpleUICanvasGroup;
        /// <summary>
        /// Set once the intro dialog has been closed; until then Execute will not finish the step
        /// by count.
        /// </summary>
        private bool _isDialogShowed;
        private IEnumerator _openDialogAfterDelay;
        /// <summary>
        /// Guards Deactivate so the three-harvest finish runs once, not on every later frame.
        /// </summary>
        private bool _isDeactivated;
        
        
        public override void Enter()
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            _playerHarvester = player.GetComponentInChildren<PlayerAutoHarvester>(true);

            // Each chop or pickup during this step raises the step counter that Execute compares
            // with 3; Exit swaps these back to no-op delegates.
            ChopInteraction.OnTutorChop = AddCount;
            PickupInteraction.OnTutorPickup = AddCount;
            
            
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            // Waits one frame before touching SimpleUI and showing dialogs.
            yield return null;
            
            // The alpha on this group hides or restores the whole SimpleUI tree while the mentor
            // dialogs are up; Exit destroys it.
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();

            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_craftchest_after");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            
            // All three dialog callbacks lead to the same intro dialog, whichever way this one is
            // dismissed.
            Dialog.Show(title, text, icon, null, () => DialogOpen(), () => DialogOpen(), () => DialogOpen());
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0f;
            
            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_autoplay_intro");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            
            Dialog.Show(title, text, icon, null, () => DialogClosed(), () => DialogClosed(), () => DialogClosed());
        }

        void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1f;
            
            // Stopping the pending reopen first keeps at most one 40-second timer alive, so the
            // intro reappears 40 seconds after each close until the last dialog stops it.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
            _isDialogShowed = true;
        }
        
        public override void Execute()
        {
            // For example, after three chops or pickups the counter reads 3 and the step finishes,
            // but only after the intro has been closed.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 3)
            {
                if (!_isDeactivated && _isDialogShowed)
                {
                    Deactivate();
                }
            }
            else
            {
                // While auto-harvest is off, the AutoBody button is highlighted and nothing else
                // is checked this frame.
                if (!_playerHarvester.enabled)
                {
                    _entity.GetButtonsManager().ActiveButtonOn("AutoBody", 1);
                    return;
                }
                
                
                _entity.GetButtonsManager().ActiveButtonOff();
                
                // With auto-harvest on, releasing its button or pushing either move axis beyond
                // 0.1 ends the step early; ShowLastDialog turns the harvester off, so later frames
                // fall back into the highlight branch instead of reopening the dialog.
                if ((CustomInput.CustomButton.AllButtons["AutoHarvest"].GetButtonUp()) ||
                    (Mathf.Abs(CustomInput.CustomAxis.AllAxis["Horizontal"].GetAxisValue()) > 0.1f) ||
                    (Mathf.Abs(CustomInput.CustomAxis.AllAxis["Vertical"].GetAxisValue()) > 0.1f))
                {
                    ShowLastDialog();
                }
            }
        }

        void Deactivate()
        {
            _isDeactivated = true;
            
            _playerHarvester.enabled = false;
            
            ShowLastDialog();
        }
        
        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTutMessageManager().Hide();
            
            ChopInteraction.OnTutorChop = () => { };
            PickupInteraction.OnTutorPickup = () => { };

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            Object.Destroy(_simpleUICanvasGroup);
        }
        
        
        private void ShowLastDialog()
        {
            // Cancelling the timer keeps the intro from popping up over or after the final dialog.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            _playerHarvester.enabled = false;
            
            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_autoplay_after");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            
            Dialog.Show(title, text, icon, null, () => CloseLastDialog(), () => CloseLastDialog(), () => CloseLastDialog());
        }

        private void CloseLastDialog()
        {
            _simpleUICanvasGroup.alpha = 1f;
            // Restores the UI and moves the tutorial to Completed, whichever way the final dialog
            // is dismissed.
            _entity.ChangeStep(TutorialStep.Completed);
        }
    }
}
