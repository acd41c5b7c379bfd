/*
 * Turns this object into a lootable box tied to a storage inventory, then removes that setup once
 * the storage is empty. Setup must be called with the inventory id before Update does anything; it
 * adds a BoxInteraction and caches the storages module. Each frame, Update hides the minimap
 * pointer after the first interaction. Once the storage is empty and no inventory view is active,
 * it unregisters the storage, clears the island death info, disables interaction, minimap and
 * colliders, and removes this component. A death-registration event also removes the component.
 */
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;
using Core.Interactions.Concrete;

namespace Core.Character
{
    public class DeadPlayer : MonoBehaviour
    {
        private MiniMapReceiver _miniMapReciever;
        private StoragesModule _storages;
        /// <summary>
        /// -1 means either not set up yet or already finished; Update does nothing in that state.
        /// </summary>
        private int _inventoryId = -1;
        private BoxInteraction _boxInteraction;
        /// <summary>
        /// Makes the minimap pointer hide only once, on the first interaction.
        /// </summary>
        private bool _alreadyInteracted = false;
        /// <summary>
        /// Set by DestroyThis because Destroy removes the component only at the end of the frame;
        /// this flag guards Update until then.
        /// </summary>
        bool isDestoryed = false;

        private void OnEnable()
        {
            SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().OnDeathRegistration += DestroyThis;
        }

        private void OnDisable()
        {
            // Removing the handler here stops a disabled or removed component from still receiving
            // the event.
            SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().OnDeathRegistration -= DestroyThis;
        }

        public void Setup(int inventoryId)
        {
            _miniMapReciever = GetComponent<MiniMapReceiver>();
            _inventoryId = inventoryId;
            _boxInteraction = gameObject.AddComponent<BoxInteraction>();
            _boxInteraction.FurnitureType = FurnitureType.box;
            // The interaction shares the storage's inventory id.
            _boxInteraction.Id = inventoryId;
            _storages = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            _alreadyInteracted = false;
        }

        void DestroyThis()
        {
            isDestoryed = true;
            Destroy(this);
        }

        void Update()
        {
            if (_inventoryId != -1 && !isDestoryed)
            {
                if (_alreadyInteracted == false && _boxInteraction.WasInteracted == true)
                {
                    _alreadyInteracted = true;
                    _miniMapReciever.UnenablePointer();
                }

                if (_storages.IsEmpty(_inventoryId) && !isDestoryed)
                {
                    // Cleanup waits while an InventoryView exists and is active in the hierarchy.
                    if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<InventoryView>() == null ||
                        !SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<InventoryView>().gameObject.activeInHierarchy)
                    {
                        _storages.UnRegisterStorage(_inventoryId);
                        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().SetDieInfoNull();
                        _boxInteraction.enabled = false;
                        _miniMapReciever.enabled = false;
                        SetColliders(false);
                        _inventoryId = -1;
                        // _inventoryId is reset before the component is removed immediately, so
                        // the cleanup can't run twice.
                        DestroyImmediate(this);
                    }
                }
            }
        }

        void SetColliders(bool isEnabled)
        {
            // The argument is includeInactive, so when disabling (false) only active colliders are
            // found.
            var colliders = GetComponentsInChildren<Collider>(isEnabled);
            if (colliders != null)
                foreach (Collider collider in colliders)
                    collider.enabled = isEnabled;
        }
    }
}
