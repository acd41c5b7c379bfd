/*
 * One requirement slot of a build-site trade. Setup stores the required item and the trade index
 * and shows the item's icon. An inventory stack dropped on the slot is handed to ItemsTradeModule
 * for that trade. Pressing shows the item hint at the slot and releasing hides it.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SimpleUI.HintShower;

namespace SimpleUI.Inventory.Trading
{
    public class CommonTradeElementWithCount : MonoBehaviour, IGameItemReciever, IPointerDownHandler, IPointerUpHandler
    {
        public Sprite SelectedBg, UnselectedBg;
        public Image Icon, BackGround;
        public TextMeshProUGUI Counter;
        private GameItem _currentItem;
        private GameItem _item;

        private int _tradeIndx;
        public GameItem Item => GetCurrentItem();
        private bool _setuped = false;

        public bool CanRecieve(IGameItemReciever sender)
        {
            // Until Setup runs, or after Clear, the slot refuses every drop.
            if (!_setuped) return false;

            var element = sender as InventoryElement;
            // Only stacks from storage 0 whose item id equals the required item's id are accepted.
            return element != null && element.StorageIndex == 0 && sender.Item.Id == _item.Id;
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            if (CanRecieve(sender))
            {
                // The module gets the trade index and the stack index and decides there how much
                // of the stack is taken.
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ItemsTradeModule>().AddItemsFromPlayerInvetory(_tradeIndx, (sender as InventoryElement).IndexOfStack);
            }
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return null;
        }

        public GameItem GetCurrentItem()
        {
            return _currentItem;
        }

        public void SetSelected(bool value)
        {
        }

        public void HideForDrag(bool val)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            HintView.ShowFor(_item, (Vector2)transform.position, 0.6f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }

        public void Setup(GameItem get, int tradeIndx)
        {
            _tradeIndx = tradeIndx;
            _item = get;
            Icon.sprite = get.LoadIcon();
            _setuped = true;
        }

        public void Colorise(Color col)
        {
            BackGround.sprite = SelectedBg;
        }
        
        public void UnColorise()
        {
            BackGround.sprite = UnselectedBg;
        }

        public void Clear()
        {
            // Only the drop guard is reset; the stored item and the icon stay as they were.
            _setuped = false;
        }
    }
}
