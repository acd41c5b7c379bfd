/*
 * Tutorial step that guides the player to craft a wooden box, modelled on the axe step. Enter
 * opens the craft view, locks movement, and adds any missing ingredients for the box recipe.
 * Execute steers the blocker's hole from the box entry to the craft button. The step moves to
 * CloseCraftAfterBox once a box is in the inventory, and Exit hides the blocker and unlocks
 * movement.
 */
using Core.Character.FirstPersonHands;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SimpleUI;
using SimpleUI.Craft;

namespace Tutorial
{
    public class CraftBox : FSMState<TutorialManager, TutorialStep>
    {
        private PlayerInventoryModule _playerInventory;
        private CraftRecipe _craftDef;
        public override TutorialStep StateID => TutorialStep.CraftBox;

        public override void Enter()
        {
            _playerInventory = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            SimpleUI.SimpleUI.Instance.Show<CraftView>();
            // This static lock stays in force until Exit clears it.
            FirstPersonControl.IsLockMove = true;
            // First throws if no recipe produces this product id.
            _craftDef = Definitions.GetAll<CraftRecipe>().First(c => c.ProductId == "furniture_box_wood");
            _playerInventory =  UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            
            foreach (var req in _craftDef.Requirements)
            {
                // For example, a requirement of 4 planks with 1 held adds 3. A surplus gives a
                // negative amount, which is skipped, so existing items are never taken away.
                int needAmount = req.Value - _playerInventory.Count(req.Key);
                if (needAmount > 0)
                    _playerInventory.Add(req.Key, needAmount);
            }
        }

        public override void Execute()
        {
            var blocker = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
            var craftView = SimpleUI.SimpleUI.Instance.Get<CraftView>();
            // Until the box is selected, only its recipe entry is exposed; after that, only the
            // craft button is.
            if (craftView.CurrentSelected != "furniture_box_wood" )
                blocker.ActivateHole(craftView.GetRectOf("furniture_box_wood"), 1);
            else
                blocker.ActivateHole(craftView.GetRectOfCraftButton(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            // Any box in the inventory counts as success, including one the player held before the
            // step began.
            if (_playerInventory.Count("furniture_box_wood") > 0)
            {
                _entity.ChangeStep(TutorialStep.CloseCraftAfterBox);
            }
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            // Unlocking here pairs with the lock in Enter; the next step, CloseCraftAfterBox, sets
            // its own lock again.
            FirstPersonControl.IsLockMove = false;
        }
    }
}
