/*
 * Tutorial step that makes the player close the craft window after crafting the wooden box, then
 * moves on to BuildChest. Enter shows the craft view, makes the blocker leave only its close
 * button clickable, disables Raft and locks character movement. Execute reapplies the hole each
 * frame and checks whether the view is still active. Exit hides the blocker and unlocks movement.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;

namespace Tutorial
{
    public class CloseCraftAfterBox : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseCraftAfterBox;
        
        public override void Enter()
        {
            SimpleUI.SimpleUI.Instance.Show<CraftView>();
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                SimpleUI.SimpleUI.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            _entity.GetButtonsManager().DisableButton("Raft");
            // The movement lock is a static flag, so it stays set until this step's Exit clears
            // it.
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                SimpleUI.SimpleUI.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            // Once the craft view is inactive the step changes, which runs Exit and undoes the
            // blocker and the movement lock.
            if (!SimpleUI.SimpleUI.Instance.Get<CraftView>().gameObject.activeInHierarchy)
                _entity.ChangeStep(TutorialStep.BuildChest);
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            // This undoes the lock set in Enter; without it the player would stay frozen in the
            // next step.
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
        }
    }
}
