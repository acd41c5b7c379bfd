using System;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class UIGameItemTouchHandler : MonoBehaviour
    {
        public event Action<IGameItemReciever, GameItem> DragStartedEvent;
        public event Action<IGameItemReciever, GameItem> OneClickEvent;
        public event Action<IGameItemReciever, GameItem> OneClickPointerUpEvent;
        public event Action<IGameItemReciever, GameItem> DoubleClickEvent;
        public event Action<IGameItemReciever, GameItem> ScrollUseEvent;
        public event Action<IGameItemReciever> DragEndedEvent;
        public event Action<GameItem, IGameItemReciever, IGameItemReciever> DragEndHitted;
        public Transform CustomProxyTransfrom;
        public GameItem Item { get; private set; }
        public void Configure(IGameItemReciever reciever, GameItem item) { throw new System.NotImplementedException(); }
        public void Configure(IGameItemReciever reciever, GameItem item, ScrollRect scrollRect) { throw new System.NotImplementedException(); }
        public void Clear() { throw new System.NotImplementedException(); }
        public void ClearEvents() { throw new System.NotImplementedException(); }
    }
}
