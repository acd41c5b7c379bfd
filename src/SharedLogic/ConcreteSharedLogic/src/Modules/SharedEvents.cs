/*
 * Event payload structs passed through EventManager: the tutorial step being set, the id of a
 * finished interaction and the shop resource being purchased. Their properties are set only by the
 * constructors.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    //EVENT
    public struct SetStepEvent
    {
        public TutorialStep TutorialStep { get; private set; }

        public SetStepEvent(TutorialStep tutorialStep)
        {
            TutorialStep = tutorialStep;
        }
    }

    public struct FinishInteractEvent
    {
        public string ID { get; private set; }

        public FinishInteractEvent(string id) => ID = id;
    }

    public struct PurchaseElementEvent
    {
        public ShopResource ShopResource { get; private set; }

        public PurchaseElementEvent(ShopResource shopResource)
        {
            ShopResource = shopResource;
        }
    }
}
