/*
 * Prompts the player to open the craft screen for the axe. Enter disables the unrelated HUD
 * buttons and highlights Craft. One frame later it adds a CanvasGroup that fades the SimpleUI
 * object and shows a first mentor dialog. Closing that dialog calls DialogOpen, which shows the
 * craft-instrument dialog, and closing that one schedules it again after 40 seconds. Execute moves
 * to CraftAxe once a CraftView exists and is active, and Exit stops both coroutines and destroys
 * the CanvasGroup.
 */
using System.Collections;
using SimpleUI;
using UnityEngine;

namespace Tutorial 
{ 
    using SimpleUI.Craft;
    
    public class OpenCraftForAxe : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
    {
        public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID => SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenCraftForAxe;
 
        private CanvasGroup _simpleUICanvasGroup;
        
        private IEnumerator _openDialogAfterDelay;

        /// <summary>
        /// Handle of the first-frame coroutine, so Exit can stop it if the step ends before it
        /// runs.
        /// </summary>
        private IEnumerator _initDialogsAfterFrame;

        public override void Enter()
        {            
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            // Inventory and Craft are not on the disabled list. Craft is highlighted once here
            // rather than every frame.
            _entity.GetButtonsManager().ActiveButtonOn("Craft", 1f);

            _initDialogsAfterFrame = InitDialogsAfterFrame();
            _entity.StartCoroutine(_initDialogsAfterFrame);
        }
        
        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            
            _simpleUICanvasGroup = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0;
            
            var dialogName = GameLocalization.Localize("tutorial_mentor_name2");
            var dialogText = GameLocalization.Localize("tutorial_mentor_resground_after");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/amulet");
            
            // All three callbacks lead into DialogOpen, so whichever one fires, the
            // craft-instrument dialog follows the first one.
            Dialog.Show(dialogName, dialogText, dialogIcon, null, DialogOpen, DialogOpen, DialogOpen);
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            
            DialogOpen();
        }

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            
            var dialogName = GameLocalization.Localize("tutorial_mentor_name2");
            var dialogText = GameLocalization.Localize("tutorial_mentor_craftinstrument_intro");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/amulet");
            
            Dialog.Show(dialogName, dialogText, dialogIcon, null, DialogClosed, DialogClosed, DialogClosed);
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {            
            // Get is tested first, so a CraftView that does not exist yet or has been destroyed
            // counts as not open before its GameObject is read.
            if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>() &&
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.CraftAxe);
            }
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            
            // Stopping this coroutine keeps it from adding a CanvasGroup and showing a dialog
            // after the step has left.
            if (_initDialogsAfterFrame != null)
            {
                _entity.StopCoroutine(_initDialogsAfterFrame);
            }
            
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            GameObject.Destroy(_simpleUICanvasGroup);
        }
    }
}
