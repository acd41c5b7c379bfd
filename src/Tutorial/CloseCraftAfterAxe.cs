/*
 * Tutorial step that makes the player close the craft window after crafting the stone axe. Enter
 * keeps the Raft button disabled, shows the craft view, and cuts a hole in the modal blocker over
 * its close button. Execute reapplies that hole each frame and moves to the Chop step once the
 * craft view is no longer active. Exit hides the blocker.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;

namespace Tutorial
{
    public class CloseCraftAfterAxe : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseCraftAfterAxe;
        
        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Raft");

            SimpleUI.SimpleUI.Instance.Show<CraftView>();
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                SimpleUI.SimpleUI.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
        }

        public override void Execute()
        {
            // The hole is recomputed every frame, so it follows the close button's current rect
            // even if the layout changes after Enter.
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                SimpleUI.SimpleUI.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            // Closing is detected by polling the view's active state each frame, not by a
            // callback.
            if (!SimpleUI.SimpleUI.Instance.Get<CraftView>().gameObject.activeInHierarchy)
                _entity.ChangeStep(TutorialStep.Chop);
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
        }
    }
}
