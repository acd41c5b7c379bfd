/*
 * Waits for the player to open the start chest. Enter locks movement and leaves the Interaction
 * button enabled, and Execute lights that button while any interaction is selected. Moving more
 * than 4 units from the chest sends the tutorial back to MoveControlToChest. The inventory view
 * becoming active moves it on to GetItemsFromContainer. A mentor dialog fades the SimpleUI object
 * through a CanvasGroup added one frame after Enter and reopens 40 seconds after each close until
 * Exit.
 */
using Core.Character.FirstPersonHands;
using Core.Interactions;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;

namespace Tutorial
{
    using System.Collections;
    using UnityEngine;

    public class OpenContainer : FSM.FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.OpenContainer;

        /// <summary>
        /// Looser than the 3.5 units that lead into this step, so small drift near the chest does
        /// not bounce between the two steps. Example: at 3.8 units the player stays here.
        /// </summary>
        private float _targetDistance = 4f;

        private GameObject _playerObj;
        private CanvasGroup _simpleUICanvasGroup;

        private IEnumerator _openDialogAfterDelay;

        public override void Enter()
        {
            _playerObj = GameObject.FindGameObjectWithTag("Player");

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
            // Interaction is left off this list, unlike in the movement steps, so the chest can be
            // opened.
            _entity.GetButtonsManager().DisableButton("Raft");

            FirstPersonControl.IsLockMove = true;
            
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
            var dialogText = GameLocalization.Localize("tutorial_mentor_chest_intro");
            var dialogIcon = Resources.Load<Sprite>("Tutorial/chest");
            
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
            Vector3 playerPos = _playerObj.transform.position;
            Vector3 targetPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;
            
            float dist = Vector3.Distance(playerPos, targetPos);

            // The highlight follows AbstractInteraction.CurrentSelected each frame, so the button
            // is lit only while something is selected.
            if (AbstractInteraction.CurrentSelected != null)
            {
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 0.67f);
            }
            else
            {
                _entity.GetButtonsManager().ActiveButtonOff();
            }

            // The return skips the inventory check once the step has been sent back.
            if (dist > _targetDistance)
            {
                _entity.ChangeStep(TutorialStep.MoveControlToChest);
                return;
            }
            
            if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.GetItemsFromContainer);
            }
        }

        public override void Exit()
        {
            // Highlighting is turned off before the buttons are reset, so the Interaction
            // highlight from Execute does not carry into the next step.
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            FirstPersonControl.IsLockMove = false;

            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            
            GameObject.Destroy(_simpleUICanvasGroup);
        }
    }
}
