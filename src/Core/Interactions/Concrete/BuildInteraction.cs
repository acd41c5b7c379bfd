/*
 * Handles upgrade and remove actions for a BuildUnit, driven from the shared UpgradeUnitUI rather
 * than from Run, which does nothing. Selecting looks up the BuildItem for the unit's next level
 * and type and feeds it to the UI. Upgrade pays that item's resources from the player inventory,
 * builds, and reselects to show the following level. Remove refuses while any FurnUnit sits under
 * the object.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using System.Collections.Generic;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    public class BuildInteraction : AbstractInteraction
    {
        private UpgradeUnitUI _upgradeUnitUI;

        [SerializeField]
        private BuildType _buildType;

        private BuildItem _buildItem;

        /// <summary>
        /// The type is assigned before base.OnEnable runs, so the base already has it; the UI
        /// lookup needs a BuildingShower in the scene.
        /// </summary>
        protected override void OnEnable()
        {
            _interactionType = InteractionType.Upgrade;
            base.OnEnable();
            _upgradeUnitUI = UnityEngine.Object.FindObjectOfType<BuildingShower>().UpgradeUI;
        }

        public override void Run(GameObject interactor)
        {
        }

        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            BuildItem nextLvlBuildItem = null;
            List<BuildItem> items = Definitions.GetAll<BuildItem>();
            Core.Building.BuildUnit unit = GetComponent<Core.Building.BuildUnit>();
            // Takes the first definition one level above the unit with the same BuildType, so a
            // unit at level 2 looks for Level 3. With no match the UI receives null even when
            // selected.
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].Level == unit.GetLevel() + 1 && items[i].BuildType == _buildType)
                {
                    nextLvlBuildItem = items[i];
                    break;
                }
            }
            if (_upgradeUnitUI != null && isSelected)
            {
                _upgradeUnitUI.Init(nextLvlBuildItem);
            }
            else if (_upgradeUnitUI != null && !isSelected)
            {
                _upgradeUnitUI.Init(null);
            }
        }

        public void Upgrade()
        {
            _buildItem = null;
            var unit = GetComponent<Core.Building.BuildUnit>();
            List<BuildItem> items = Definitions.GetAll<BuildItem>();
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].Level == unit.GetLevel() + 1 && items[i].BuildType == _buildType)
                {
                    _buildItem = items[i];
                    break;
                }
            }

            // No next-level definition means the unit is already at its top level.
            if (_buildItem == null)
            {
                HUDView.Notify(GameLocalization.Localize("buildingUI_upgradeFull"));
                return;
            }

            Dictionary<string, int> requiredItems = _buildItem.Resources;
            // Every requirement is checked before anything is removed, so a shortfall takes
            // nothing: needing 5 wood and 3 stone with 5 and 2 on hand stops here with both
            // untouched.
            foreach (KeyValuePair<string, int> elem in requiredItems)
            {
                if (UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(elem.Key) < elem.Value)
                {
                    HUDView.Notify(GameLocalization.Localize("buildingUI_NotEnought"));
                    return;
                }
            }

            foreach (KeyValuePair<string, int> elem in requiredItems)
            {
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Remove(elem.Key, elem.Value);
            }

            unit.Build();
            // Reselecting refreshes the UI with the definition for the level after the one just
            // built.
            SetSelected(true);
        }

        public void DestroyThis()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        public void Remove()
        {
            // The true argument includes inactive children, so hidden furniture also blocks
            // removal.
            if (GetComponentInChildren<Core.Building.FurnUnit>(true) != null)
            {
                HUDView.Notify(GameLocalization.Localize(GameLocalization.Localize("buildingUI_CantRemoveBuild")));
                return;
            }

            var dBuild = GetComponent<Core.Building.IRemovable>();
            if (dBuild != null)
            {
                dBuild.Remove();
            }
        }
    }
}
