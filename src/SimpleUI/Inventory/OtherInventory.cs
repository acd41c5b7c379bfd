using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// Side panel of the inventory screen showing another storage, such as a chest or a corpse,
    /// with a button that takes everything into the player's inventory.
    /// </summary>
    public class OtherInventory : MonoBehaviour
    {
        [SerializeField]
        private InventoryElementsController _inventory;
        [SerializeField]
        private Button _takeAllButton;

        private InventoryView _inventoryView;

        public int StorageId { get; private set; }

        public RectTransform TakeAllBtnRect => _takeAllButton.GetComponent<RectTransform>();

        private void Awake()
        {
            _takeAllButton.onClick.AddListener(TakeAll);
        }

        public void ConfigureByStorage(int storageIndex, InventoryView view)
        {
            StorageId = storageIndex;
            _inventoryView = view;
            _inventory.Init(new InventoryStorage(storageIndex), SingletonMonoBehaviour<SimpleUI>.Instance.transform, view);
        }

        public void DeselectAll()
        {
            _inventory.DeselectAllAtThis();
        }

        /// <summary>
        /// Once the storage is emptied the inventory closes after TakeAllCloseTimeOffset seconds;
        /// if the player's inventory is full it stays open.
        /// </summary>
        private void TakeAll()
        {
            var storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            storagesModule.TakeAllFromToPlayerInventory(StorageId);
            MasterAudio.PlaySound("GUI (1)");
            if (storagesModule.IsEmpty(StorageId))
                Invoke(nameof(Close), _inventoryView.TakeAllCloseTimeOffset);
        }

        private void Close()
        {
            _inventoryView.gameObject.SetActive(false);
        }
    }
}
