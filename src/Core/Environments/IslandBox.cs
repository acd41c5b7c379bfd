/*
 * Sets up a loot chest on an island from its saved IslandObject. SetState creates a storage filled
 * from the chest's drop table, or reuses the saved storage, and binds it to the required
 * BoxInteraction. It then saves the object and starts a chest VFX unless the box was already
 * opened. For single-use chests, the box's EndAction marks the chest as interacted and dead in
 * IslandObjectsModule and destroys it.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Audio;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Environments {
[RequireComponent(typeof(BoxInteraction))]
public class IslandBox : MonoBehaviour, IslandGeneration.IIslandObject {
    [SerializeField]
    private ChestVFX _chestVFX;
    private int _inventoryId;
    private int _index;
    private int _objectHash;
    private IslandChests _def;
    private IslandObject _currentObject;

    public void SetState(IslandObjectConfig data, IslandObject objec) {
        if (!objec.IsAlive) {
            Destroy(gameObject);
        }
        _index = data.ObjectID;
        _objectHash = data.ComputeHash();
        _currentObject = objec;
        _def = Definitions.GetIIslandSpawnable(data.ConfigID) as IslandChests;
        // A saved inventory id below 2 leads to a new storage with the definition's slot count,
        // filled once from the drop table. Any other id reuses the existing storage.
        if (objec.InventoryId < 2) {
            var storagesModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            _inventoryId = storagesModule.RegisterStorage(_def.Slots);
            var drop = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DropModule>().GetDrop(_def.DropTableID);
            foreach (var item in drop.Items) {
                storagesModule.Add(_inventoryId, item.ID, item.Count, 0, item.DurabilityMult);
            }
        } else {
            _inventoryId = objec.InventoryId;
        }
        var boxInteraction = GetComponent<BoxInteraction>();
        // Chests marked DropToMailStorage use the mail-storage furniture type, and all others open
        // as a plain box.
        boxInteraction.FurnitureType = _def.DropToMailStorage ? FurnitureType.mailStorageBox : FurnitureType.box;
        boxInteraction.Id = _inventoryId;
        // The storage id is written back into the saved object before it is passed to the box and
        // to UpdateObjectInfo, so later loads take the reuse branch.
        objec.InventoryId = _inventoryId;
        boxInteraction.SetObjectToSave(data.ObjectID, data.ObjectID, objec);
        boxInteraction._boxNameKey = Definitions.GetIIslandSpawnable(data.ConfigID).GetId();
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _index, objec, false);
        if (_chestVFX == null) {
            return;
        }
        // An already-opened box keeps its effect off and gets no EndAction, so it will not be
        // removed through this path.
        if (boxInteraction.AlreadyInteracted) {
            _chestVFX.DisableEffect();
            return;
        }
        _chestVFX.InitEffect(_def.VFX);
        // EndAction runs when the box interaction ends. It turns the effect off and, for
        // single-use chests only, saves the chest as dead and destroys it.
        boxInteraction.EndAction = () => {
            if (_chestVFX != null) {
                _chestVFX.DisableEffect();
            }
            if (!_def.IsSingleUse) {
                return;
            }
            RegisterDeath();
            Destroy(gameObject);
        };
    }

    private void RegisterDeath() {
        // The same IslandObject instance kept from SetState is changed and saved again, so fields
        // such as InventoryId stay as they were set up.
        _currentObject.AlreadyInteracted = true;
        _currentObject.IsAlive = false;
        var islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        islandObjectsModule.UpdateObjectInfo(SceneNames.CurrentScene, _index, _currentObject, false);
    }
}
}
