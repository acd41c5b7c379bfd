/*
 * Final tutorial step. Enter restores the HUD, enables the Quest button, and removes any gesture,
 * targets and tutorial message. It then unlocks movement and destroys the tutorial manager. It
 * also shows a start-gift dialog in the pro version, fires the first shop toggle, and gives the
 * player the home island start quest.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using UnityEngine;
using Dialog = SimpleUI.Dialog;
using UnityEngine.UI;

namespace Tutorial
{
    public class CompletedStep : FSMState<TutorialManager, TutorialStep>
    {
        private CanvasGroup _simpleUICanvasGroup;
        public override TutorialStep StateID => TutorialStep.Completed;

        public override void Enter()
        {
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().EnableButton("Quest");
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetTutMessageManager().Hide();
            // Movement is unlocked explicitly because the tutorial ends here and no later step
            // will clear the static lock.
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;

            // The calls after this one reach only global singletons and modules, never _entity, so
            // they do not depend on the manager surviving.
            _entity.DestroyThis();

            // The gift dialog appears only when both the pro-version constant is set and the
            // module's GetStartGift call returns true.
            if (Constants.IsProVersion && UnitySharedLogic.Instance.SharedLogic.Get<ProVersionModule>().GetStartGift())
                YesNoDialog.Show("start_gift_title".Localize(), "start_gift_description".Localize(), "ok_key".Localize());

            // Passing true lets GetComponentInChildren find a Toggle even on an inactive child.
            // Invoke runs the toggle's listeners with true without changing its isOn value.
            var toggle = SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>().transform.GetComponentInChildren<Toggle>(true);
            if (toggle != null)
                toggle.onValueChanged.Invoke(true);
            
            // The quest is fetched by its fixed id and handed straight to TakeQuest.
            var quest = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestByID("home_island_start_quest");
            UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().TakeQuest(quest);
        }
        
        IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            DialogOpen();
        }
        

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            string nameText = "tutorial_mentor_name2".Localize();
            string text = "tutorial_mentor_autoplay_after".Localize();
            var sprite = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(nameText, text, sprite,
                null, () => DialogClosed(), () =>  DialogClosed(), () => DialogClosed());
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            _entity.DestroyThis();
            if (Constants.IsProVersion && UnitySharedLogic.Instance.SharedLogic.Get<ProVersionModule>().GetStartGift())
                YesNoDialog.Show("start_gift_title".Localize(), "start_gift_description".Localize(), "ok_key".Localize());

            var toggle = SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>().transform.GetComponentInChildren<Toggle>(true);
            if (toggle != null)
                toggle.onValueChanged.Invoke(true);
            
            var quest = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestByID("home_island_start_quest");
            UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().TakeQuest(quest);
        }
    }
}
