/*
 * Tutorial step that teaches taking items from a container. Each frame it checks the inventory
 * window. If the window is closed, the step goes back to OpenContainer. If it is open, the blocker
 * exposes only the Take All button, and once the other storage shown in the window is empty the
 * step goes to OpenInvetory. Movement stays locked for the whole step.
 */
using SimpleUI;
using SimpleUI.Inventory;
using DG.Tweening;
using FSM;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Core.Character.FirstPersonHands;

namespace Tutorial
{
    public class GetItemsFromContainerStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.GetItemsFromContainer;

        public override void Enter()
        {
            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            InventoryView invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            // Closing the window before emptying the container sends the player back to reopen it
            // instead of stalling.
            if (!invView.gameObject.activeInHierarchy)
                _entity.ChangeStep(TutorialStep.OpenContainer);
            else
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                    invView.GetTakeAllBtnRect(), 1);
                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                // Emptiness is read from the storage module using the index of the storage the
                // window currently shows.
                if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(invView.GetOtherInventoryIndex()))
                    _entity.ChangeStep(TutorialStep.OpenInvetory);
            }
        }

        public override void Exit()
        {
            // The inventory window is deactivated directly on exit, so it does not stay open into
            // the next step.
            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().gameObject.SetActive(false);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            FirstPersonControl.IsLockMove = false;
        }
    }
}
