/*
 * Prompts the player to open the craft screen for the box, with movement locked. Enter disables
 * the unrelated HUD buttons. One frame later it adds a CanvasGroup to the SimpleUI object and
 * shows the craft-chest mentor dialog, and each close schedules a reopen after 40 seconds. Execute
 * keeps the Craft button highlighted and moves to CraftBox once a CraftView exists and is active,
 * both in the hierarchy and on its own object. Exit stops the coroutines, unlocks movement and
 * removes the CanvasGroup.
 */
namespace Tutorial 
{ 
    using System.Collections;
    using Core.Character.FirstPersonHands;
    using SimpleUI;
    using SimpleUI.Craft;
    using UnityEngine;

    public class OpenCraftForBox : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
    {
        public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID => SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenCraftForBox;
        
        private CanvasGroup _simpleUICanvasGroup;
        
        private IEnumerator _openDialogAfterDelay;
        
        /// <summary>
        /// Kept so Exit can stop the first-frame coroutine before it adds a CanvasGroup.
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
            
            FirstPersonControl.IsLockMove = true;
            
            _initDialogsAfterFrame = InitDialogsAfterFrame();
            _entity.StartCoroutine(_initDialogsAfterFrame);
        }
        
        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.gameObject.AddComponent<CanvasGroup>();
            DialogOpen();
        }
        
        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            
            DialogOpen();
        }

        private void DialogOpen()
        {
            
            // The null checks let a dialog callback or a delayed reopen run when the group was
            // never created or has been destroyed.
            if (_simpleUICanvasGroup != null)
                _simpleUICanvasGroup.alpha = 0;
            
            var dialogName = GameLocalization.Localize("tutorial_mentor_name2");
            var dialogText = GameLocalization.Localize("tutorial_mentor_craftchest_intro");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/amulet");
            
            Dialog.Show(dialogName, dialogText, dialogIcon, null, DialogClosed, DialogClosed, DialogClosed);
        }

        private void DialogClosed()
        {
            if (_simpleUICanvasGroup != null)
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
            // The highlight is reapplied every frame while this step is active.
            _entity.GetButtonsManager().ActiveButtonOn("Craft", 1f);

            // A missing CraftView fails the first test. activeSelf is checked in addition to
            // activeInHierarchy.
            if (SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Get<CraftView>() &&
                SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy &&
                    SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeSelf)
            {
                _entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.CraftBox);
            }
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            FirstPersonControl.IsLockMove = false;
            
            if (_initDialogsAfterFrame != null)
            {
                _entity.StopCoroutine(_initDialogsAfterFrame);
            }
            
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            // The group is destroyed only if it was created, since Exit may run before the
            // first-frame coroutine has added it.
            if (_simpleUICanvasGroup != null)
                GameObject.Destroy(_simpleUICanvasGroup);
        }
    }
}
