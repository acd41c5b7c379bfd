/*
 * Slot contract for item drag: CanRecieve checks a sender, RecieveGameItem accepts from it, and
 * HideForDrag and SetSelected change the slot's look.
 */
using ConcreteSharedLogic.src.Items;

namespace SimpleUI.Inventory
{
    public interface IGameItemReciever
    {
        GameItem Item { get; }
        bool CanRecieve(IGameItemReciever sender);
        void RecieveGameItem(IGameItemReciever sender);
        GameItem GetCurrentItem();
        void SetSelected(bool value);
        void HideForDrag(bool val);
        UIGameItemTouchHandler GetTouchHandler();
    }
}
