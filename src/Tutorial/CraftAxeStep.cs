/*
 * Tutorial step that guides the player to craft a stone axe. Enter tops up the inventory with the
 * recipe's ingredients, so crafting cannot fail for lack of materials, and then opens the craft
 * view. Execute moves the blocker's hole from the axe entry to the craft button once the axe is
 * selected. The step advances to CloseCraftAfterAxe as soon as an axe is in the inventory.
 */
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
    public class CraftAxeStep : FSMState<TutorialManager, TutorialStep>
    {
        private PlayerInventoryModule _playerInventory;
        private CraftRecipe _reciepe;
        public override TutorialStep StateID => TutorialStep.CraftAxe;

        public override void Enter()
        {
            _playerInventory =  UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            // First throws if no recipe has this product id, so such a recipe must exist in the
            // definitions.
            _reciepe = Definitions.GetAll<CraftRecipe>().First(c => c.ProductId == "tool_axe_stone");
            foreach (var req in _reciepe.Requirements)
            {
                // Only the shortfall is added. For example, a requirement of 3 with 1 held adds 2.
                // With 5 held the result is -2, and nothing is added or removed.
                int needAmount = req.Value - _playerInventory.Count(req.Key);
                if (needAmount > 0)
                    _playerInventory.Add(req.Key, needAmount);
            }
            SimpleUI.SimpleUI.Instance.Show<CraftView>();
        }

        public override void Execute()
        {
            var blocker = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
            var craftView = SimpleUI.SimpleUI.Instance.Get<CraftView>();
            // Two-stage guidance: until the axe is the selected recipe, only its entry is
            // clickable; after that, only the craft button is.
            if (craftView.CurrentSelected != "tool_axe_stone" )
                blocker.ActivateHole(craftView.GetRectOf("tool_axe_stone"), 1);
            else
                blocker.ActivateHole(craftView.GetRectOfCraftButton(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            // Success is judged by inventory count, so an axe already held would also end the step
            // on its first frame.
            if (_playerInventory.Count("tool_axe_stone") > 0)
            {
                _entity.ChangeStep(TutorialStep.CloseCraftAfterAxe);
            }
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
        }
    }
}
