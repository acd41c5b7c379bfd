/*
 * Tutorial step that waits for the player to close the inventory window and then moves to
 * ResourceCollection. Movement is locked from Enter until Exit. Each frame the blocker leaves only
 * the inventory's close button clickable.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;

namespace Tutorial
{
    public class CloseInventoryStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseInventory;

        public override void Enter()
        {
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            // GetOrCreate ensures the view exists even if it has never been opened, so its
            // close-button rect can always be read.
            InventoryView invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>()
                .ActivateHole(invView.GetCloseBtnRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            if (!invView.gameObject.activeInHierarchy)
                _entity.ChangeStep(TutorialStep.ResourceCollection);
        }

        public override void Exit()
        {
            // Exit restores every HUD button to its starting state, ending any button restrictions
            // earlier steps applied.
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
        }
    }
}
