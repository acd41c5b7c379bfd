using Core.Interactions;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;

namespace Tutorial
{
    /// <summary>
    /// The defeated pirate's body holds its loot: like OpenContainer for the start chest, the step
    /// waits until the player opens it and hands over to GetPirateLoot.
    /// </summary>
    public class OpenPirateContainer : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.OpenPirateContainer;

        public override void Enter()
        {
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
            _entity.GetButtonsManager().DisableButton("Raft");
        }

        public override void Execute()
        {
            if (AbstractInteraction.CurrentSelected != null)
            {
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 0.67f);
            }
            else
            {
                _entity.GetButtonsManager().ActiveButtonOff();
            }

            // The Inventory button is disabled, so an open inventory is the pirate's loot.
            if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.GetPirateLoot);
            }
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
        }
    }
}
