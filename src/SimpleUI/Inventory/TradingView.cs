using UnityEngine;

namespace SimpleUI.Inventory
{
    public class TradingView : MonoBehaviour
    {
        public void ColoriseRecievers(IGameItemReciever sender) { throw new System.NotImplementedException(); }
        public void DeselectAll() { throw new System.NotImplementedException(); }
    }
}
