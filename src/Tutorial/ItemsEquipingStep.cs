/*
 * Drives the tutorial step where the player equips items from an open inventory. It runs as one
 * state of the tutorial state machine owned by TutorialManager. Enter opens the inventory with the
 * player doll and locks movement. Execute first steers the player to the amulet and its use button
 * with a blocker hole, then waits for the weapon slot to be filled before moving to
 * CloseInventory. Closing the inventory early sends the tutorial back to OpenInvetory.
 */
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;

namespace Tutorial 
{ 
    using System;
    using UnityEngine;

    public class ItemsEquipingStep : FSM.FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.ItemsEquiping;

        /// <summary>
        /// Set once the inventory holds no "amulet", which ends the highlighting phase. Exit does
        /// not clear it.
        /// </summary>
        private bool _amuletGetted = false;
        /// <summary>
        /// Seconds without touch or key input. Reaching 5 replays the equip animation.
        /// </summary>
        private float IdleTime;

        public override void Enter()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll();
            
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            
            // GetOrCreate means the view object exists here, so an inactive hierarchy is read as
            // the inventory having been closed.
            if (!SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.OpenInvetory);
                return;
            }

            // The flag guard makes this branch run on one frame only. The dialog and animation
            // therefore do not repeat while the count stays at zero.
            if (!_amuletGetted && SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Count("amulet") == 0)
            {
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
                _amuletGetted = true;
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().PlayEquipingAnim();

                var dialogName = GameLocalization.Localize("tutorial_mentor_name2");
                var dialogText = GameLocalization.Localize("tutorial_mentor_equip_intro");
                var dialogIcon = Resources.Load<Sprite>("Tutorial/amulet");

                Dialog.Show(dialogName, dialogText, dialogIcon, null, null, null, () => { });
            }
            
            var inventoryView = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();
            
            
            // Before the amulet leaves the inventory, the blocker's hole moves each frame: it sits
            // over the amulet item until that item is selected, then over the use button. The
            // return keeps the weapon check and the idle timer from running in this phase.
            if (!_amuletGetted)
            {
                var itemRect = inventoryView.GetRectTransformByName("amulet");
                if (!inventoryView.IsSelectedItemByName("amulet"))
                {
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(itemRect, 1f);
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
                }
                else
                {
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(inventoryView.GetUseBtnRect(), 1f);
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
                }
                return;
            }

            if (!SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().GetInfo()
                .GetEquip(EquipType.weapon).IsEmpty())
            {
                // No return follows, so the idle timer below still updates on this frame.
                _entity.ChangeStep(TutorialStep.CloseInventory);
            }
            
            if (Input.touchCount == 0 && Input.anyKey == false)
            {
                IdleTime += Time.deltaTime;
            }
            else
            {
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().StopPlayingEquipingAnim();
                IdleTime = 0f;
            }

            // Example: with no input at 60 frames per second, about 300 frames add up to 5
            // seconds. The animation then plays and the timer restarts, so it repeats every 5 idle
            // seconds.
            if (IdleTime >= 5f)
            {
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().PlayEquipingAnim();
                IdleTime = 0f;
            }
        }

        public override void Exit()
        {
            IdleTime = 0f;
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
        }
    }
}
