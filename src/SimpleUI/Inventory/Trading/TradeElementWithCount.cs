/*
 * One requirement slot of the trade-island trade. SetItem stores the required item and shows its
 * icon. A dropped inventory stack of that item is passed to TradeIslandModule. Pressing shows the
 * item hint at the slot and releasing hides it.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using SimpleUI.HintShower;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
    public class TradeElementWithCount : MonoBehaviour, IGameItemReciever, IPointerDownHandler, IPointerUpHandler
    {
        public Image Icon, BackGround;
        public Sprite SelectedSprite, UnselectedSprite;
        public TextMeshProUGUI Counter;
        private GameItem _currentItem;
        private GameItem _item;

        public GameItem Item => GetCurrentItem();

        public bool CanRecieve(IGameItemReciever sender)
        {
            // SetItem must have run first, because the check reads _item. Only stacks from storage
            // 0 with the same item id pass.
            var element = sender as InventoryElement;
            return element != null && element.StorageIndex == 0 && sender.Item.Id == _item.Id;
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            if (CanRecieve(sender))
            {
                // The call carries just the stack index and no trade index, unlike the build-site
                // slot, which also passes the trade index.
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TradeIslandModule>().AddItemsFromPlayerStorage((sender as InventoryElement).IndexOfStack);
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

        /// <summary>
        /// The icon is loaded from the item itself, so the slot shows whatever item the controller
        /// assigns.
        /// </summary>
        public void SetItem(GameItem get)
        {
            _item = get;
            Icon.sprite = get.LoadIcon();
        }

        public void Colorise(Color col)
        {
            BackGround.sprite = SelectedSprite;
        }
        
        public void UnColorise()
        {
            BackGround.sprite = UnselectedSprite;
        }
    }
}
