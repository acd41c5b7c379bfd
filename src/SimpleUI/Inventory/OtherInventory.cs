using UnityEngine;

namespace SimpleUI.Inventory
{
    public class OtherInventory : MonoBehaviour
    {
        public int StorageId { get; private set; }
        public RectTransform TakeAllBtnRect;
        public void ConfigureByStorage(int storageIndex, InventoryView view) { throw new System.NotImplementedException(); }
        public void DeselectAll() { throw new System.NotImplementedException(); }
    }
}
