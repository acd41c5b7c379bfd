/*
 * Tutorial step for looting the pirate. It mirrors the container step: closing the inventory
 * window returns to OpenPirateContainer, the blocker exposes only Take All, and emptying the
 * pirate's storage moves on to Build. Movement is locked while the step runs. Exit closes the
 * window, hides the blocker, unlocks movement and destroys the pirate target object.
 */
using System;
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
    public class GetItemsFromPirateStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.GetPirateLoot;

        public override void Enter()
        {
            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            InventoryView invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            // Closing the window early restarts from opening the pirate container.
            if (!invView.gameObject.activeInHierarchy)
                _entity.ChangeStep(TutorialStep.OpenPirateContainer);
            else
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(
                    invView.GetTakeAllBtnRect(), 1);
                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                // The step is done only when the other storage shown in the window has no items
                // left.
                if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(invView.GetOtherInventoryIndex()))
                    _entity.ChangeStep(TutorialStep.Build);
            }
            
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().gameObject.SetActive(false);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            FirstPersonControl.IsLockMove = false;
            // Exit runs whenever the step changes, including the return to OpenPirateContainer, so
            // the Pirate_Tutor target is destroyed on either path.
            UnityEngine.Object.Destroy(_entity.GetTargetManager().GetTargetObj("Pirate_Tutor").gameObject);
        }
    }
}
