/*
 * An interaction that removes a placed furniture unit back into the inventory. Run refuses with a
 * full-inventory notice unless at least one more of the item fits, then removes the unit and saves
 * the build after a frame. Selection updates the shared delete panel with the item's icon and
 * name, or with a not-selected placeholder.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using Core.Building;
using SimpleUI;

namespace Core.Interactions.Concrete
{
    public class FurnRemoveInteraction : AbstractInteraction
    {
        private DeleteUnitUI _deleteUnitUI;
        private FurnUnit _furnUnit;

        protected override void OnEnable()
        {
            // The type is assigned before base.OnEnable runs.
            _interactionType = InteractionType.Destroy;
            base.OnEnable();
            // The delete panel is taken from the first BuildingShower found in the scene.
            _deleteUnitUI = FindObjectOfType<BuildingShower>().DeleteUI;
            _furnUnit = GetComponent<FurnUnit>();
        }

        public override void Run(GameObject interactor)
        {
            bool freeCountFor = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                    .Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().FreeCountFor(_furnUnit.GetID()) > 0;
            if (!freeCountFor)
            {
                UI.PlayerControls.HUDView.Notify(GameLocalization.Localize("full_inventory_key"), null);
                return;
            }

            IRemovable removable = GetComponent<IRemovable>();
            if (removable != null)
            {
                removable.Remove();
                // Saving is deferred one frame after removal.
                BuildManager.SaveAfterFrame();
            }
        }

        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            // The item definition is looked up by the unit's id on every selection change,
            // including deselection.
            var item = Definitions.Get<GameItem>(_furnUnit.GetID());
            if (_deleteUnitUI != null & isSelected)
            {
                _deleteUnitUI.Init(item.LoadIcon(), GameLocalization.Localize(item.GetNameKey()));
            }
            else if (_deleteUnitUI != null && isSelected == false)
            {
                // On deselection the panel shows no icon and a placeholder label.
                _deleteUnitUI.Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
            }
        }
    }
}
