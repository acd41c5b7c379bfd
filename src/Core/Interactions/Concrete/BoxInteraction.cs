/*
 * Opens the UI for a placed island object based on its FurnitureType. Boxes and mail boxes go
 * through a timed long interaction. Ovens and factories open a production view or a repair trade
 * view, depending on their fabrique state. Callers must set Id, _boxNameKey and SetObjectToSave
 * before Run, because the completion callbacks mark the stored IslandObject as interacted and
 * write it back through IslandObjectsModule. Deselecting calls StopInteraction on the long
 * interaction UI.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using CustomInput;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using System;
using System.Linq;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    /// <summary>
    /// shared box have id use it to determine what to show
    /// </summary>
    public class BoxInteraction : AbstractInteraction
    {
        /// <summary>
        /// -1 marks an uninitialised interaction, and Run refuses it. The field is excluded from
        /// Unity serialization, so it has to be assigned at runtime.
        /// </summary>
        [NonSerialized]
        public int Id = -1;
        public FurnitureType FurnitureType;
        public Action EndAction;
        /// <summary>
        /// Reads through to the stored object, so it throws until SetObjectToSave has supplied one.
        /// </summary>
        public bool AlreadyInteracted => _currentObject.AlreadyInteracted;
        public bool WasInteracted { get; private set; }
        public string _boxNameKey;

        private int _index;
        private int _sphereId;
        private IslandObject _currentObject;

        #region IInteractiveObject implementation

        public override void Run(GameObject interactor)
        {
            // Rejects negative ids, and also id 0 when no furniture type is set: Id 0 with box
            // passes, while Id 0 with none logs and returns.
            if (Id < 0 || (Id <= 0 && FurnitureType == FurnitureType.none))
            {
                Debug.LogError("Try to use non inited box interaction");
                return;
            }

            switch (FurnitureType)
            {
                case FurnitureType.box:
                    // The first visit goes through the timed interaction; once the object is
                    // marked interacted, or if none was supplied, the storage opens at once.
                    if (_currentObject != null && !_currentObject.AlreadyInteracted)
                    {
                        // The duration comes from the IslandChests definition whose Id equals
                        // _boxNameKey, and First throws if there is none. The callback opens the
                        // storage, marks and saves the object, records one Interact statistic,
                        // then invokes EndAction.
                        SimpleUI.SimpleUI.Instance.GetOrCreate<LongInteractionUI>()
                        .StartInteraction(() =>
                        {
                            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithOtherStorage(Id, _boxNameKey);
                            SaveCurrentObject();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, _boxNameKey, 1);
                            EndAction?.Invoke();
                        }, (ConcreteSharedLogic.src.Items.Definitions.GetAll<IslandChests>()
                        .First((x) => x.Id == _boxNameKey)).InteractionTime);
                    }
                    else
                    {
                        SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithOtherStorage(Id, _boxNameKey);
                    }
                    break;

                case FurnitureType.mailStorageBox:
                    SimpleUI.SimpleUI.Instance.GetOrCreate<LongInteractionUI>()
                        .StartInteraction(() => {
                            // Unlike the box case, this runs on every visit with no
                            // AlreadyInteracted check, and SaveCurrentObject throws here if
                            // SetObjectToSave was never called.
                            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>().DropFromObjectStorageToMailStorage(Id);
                            UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().UnRegisterStorage(Id);
                            SaveCurrentObject();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, _boxNameKey, 1);
                            EndAction?.Invoke();
                        }, (ConcreteSharedLogic.src.Items.Definitions.GetAll<IslandChests>()
                            .First((x) => x.Id == _boxNameKey)).InteractionTime);
                    break;

                case FurnitureType.oven:
                case FurnitureType.factory:
                    var state = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().GetConcreteFabriqueinfo(Id);
                    // Only Normal and Broken open a view; any other state shows nothing but still
                    // sets WasInteracted below.
                    switch (state.StateOfFabrique)
                    {
                        case FabriqueState.Normal:
                            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithFabrique(Id);
                            break;

                        case FabriqueState.Broken:
                            // The second argument is the Id of the PreBuilds entry whose ProductID
                            // equals the factory's FactoryId.
                            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithTrade(
                                UnitySharedLogic.Instance.SharedLogic.Get<BrokenFabriquesModule>().GetTradeIdByFabrique(Id),
                                ConcreteSharedLogic.src.Items.Definitions.GetAll<PreBuilds>().FirstF(c => c.ProductID == state.FactoryId).Id);
                            break;
                    }

                    break;
            }

            // Set as soon as Run dispatches, before any long interaction completes, for every type
            // that passes the id check.
            WasInteracted = true;
        }

        #endregion IInteractiveObject implementation

        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            // On deselect, Get with ?. stops an existing LongInteractionUI without creating one,
            // and HasInstance avoids touching a missing UI singleton.
            if (!isSelected && SimpleUI.SimpleUI.HasInstance)
            {
                SimpleUI.SimpleUI.Instance.Get<LongInteractionUI>()?.StopInteraction();
            }
        }

        /// <summary>
        /// Supplies the slot index and the object that SaveCurrentObject later writes back.
        /// </summary>
        public void SetObjectToSave(int index, int sphere, IslandObject objec)
        {
            _index = index;
            _sphereId = sphere;
            _currentObject = objec;
        }

        private void SaveCurrentObject()
        {
            if (_currentObject == null)
            {
                throw new Exception("Object on box is null, nothing to save");
            }

            _currentObject.AlreadyInteracted = true;
            // Written back by index in the current scene after AlreadyInteracted is set, so the
            // next box Run on it skips the timed interaction.
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _index, _currentObject, false);
        }
    }
}
