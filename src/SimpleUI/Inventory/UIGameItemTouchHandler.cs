using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// Pointer input of one item slot: a press is a click, a second press within DoubleClickTime
    /// is also a double click, and a drag moves a copy of the item icon and on release reports the
    /// reciever under the pointer. A slot with no item ignores the pointer.
    /// </summary>
    public class UIGameItemTouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private const float DoubleClickTime = 0.3f;
        private const float ScrollSensivity = 0.005f;

        public event Action<IGameItemReciever, GameItem> DragStartedEvent;
        public event Action<IGameItemReciever, GameItem> OneClickEvent;
        public event Action<IGameItemReciever, GameItem> OneClickPointerUpEvent;
        public event Action<IGameItemReciever, GameItem> DoubleClickEvent;
        public event Action<IGameItemReciever, GameItem> ScrollUseEvent;
        public event Action<IGameItemReciever> DragEndedEvent;
        public event Action<GameItem, IGameItemReciever, IGameItemReciever> DragEndHitted;

        /// <summary>
        /// Parent of the dragged icon copy, so it draws above the slots; the root when not set.
        /// </summary>
        public Transform CustomProxyTransfrom;

        public GameItem Item { get; private set; }

        private IGameItemReciever _reciever;
        private ScrollRect _scrollRect;
        private GameObject _proxy;
        private GameItem _draggedItem;
        private bool _pressed;
        private bool _scrolling;
        private float _lastClickTime = -DoubleClickTime;

        public void Configure(IGameItemReciever reciever, GameItem item, ScrollRect scrollRect = null)
        {
            _reciever = reciever;
            Item = item;
            _scrollRect = scrollRect;
        }

        public void Clear()
        {
            Item = null;
        }

        public void ClearEvents()
        {
            DragStartedEvent = null;
            OneClickEvent = null;
            OneClickPointerUpEvent = null;
            DoubleClickEvent = null;
            ScrollUseEvent = null;
            DragEndedEvent = null;
            DragEndHitted = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Item == null)
                return;

            _pressed = true;
            OneClickEvent?.Invoke(_reciever, Item);
            if (Time.realtimeSinceStartup - _lastClickTime < DoubleClickTime)
            {
                // A third quick press starts a new pair instead of a second double click.
                _lastClickTime = -DoubleClickTime;
                DoubleClickEvent?.Invoke(_reciever, Item);
            }
            else
            {
                _lastClickTime = Time.realtimeSinceStartup;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_pressed)
                return;

            if (_proxy == null && !_scrolling)
            {
                _lastClickTime = -DoubleClickTime;
                // A drag that starts more vertical than horizontal scrolls the list instead of
                // moving the item.
                if (_scrollRect != null && Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x))
                {
                    _scrolling = true;
                    ScrollUseEvent?.Invoke(_reciever, Item);
                }
                else
                {
                    StartDrag();
                }
            }

            if (_scrolling)
            {
                var pos = _scrollRect.normalizedPosition - eventData.delta * ScrollSensivity;
                _scrollRect.normalizedPosition = new Vector2(Mathf.Clamp01(pos.x), Mathf.Clamp01(pos.y));
            }
            else
            {
                _proxy.transform.position = eventData.position;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_pressed)
                return;

            _pressed = false;
            if (_scrolling)
            {
                _scrolling = false;
                return;
            }

            if (_proxy == null)
            {
                OneClickPointerUpEvent?.Invoke(_reciever, Item);
                return;
            }

            var sender = _reciever;
            var item = _draggedItem;
            StopDrag();

            IGameItemReciever target = null;
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, hits);
            foreach (var hit in hits)
            {
                target = hit.gameObject.GetComponentInParent<IGameItemReciever>();
                if (target != null)
                    break;
            }

            // Ended first: a drop may empty this slot, which clears its events.
            DragEndedEvent?.Invoke(sender);
            if (target != null)
                DragEndHitted?.Invoke(item, sender, target);
        }

        private void StartDrag()
        {
            _draggedItem = Item;
            _proxy = new GameObject("DragProxy", typeof(Image));
            _proxy.transform.SetParent(CustomProxyTransfrom != null ? CustomProxyTransfrom : transform.root, false);
            ((RectTransform)_proxy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
            var image = _proxy.GetComponent<Image>();
            image.sprite = Item.LoadIcon();
            // The copy must not hide the reciever under the pointer from the raycast.
            image.raycastTarget = false;

            _reciever.HideForDrag(true);
            DragStartedEvent?.Invoke(_reciever, Item);
        }

        private void StopDrag()
        {
            Destroy(_proxy);
            _proxy = null;
            _reciever.HideForDrag(false);
        }

        /// <summary>
        /// A disabled slot gets no pointer up, so a drag in progress is dropped here.
        /// </summary>
        private void OnDisable()
        {
            _pressed = false;
            _scrolling = false;
            if (_proxy != null)
                StopDrag();
        }
    }
}
