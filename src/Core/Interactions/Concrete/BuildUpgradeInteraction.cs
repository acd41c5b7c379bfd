/*
 * Upgrades a BuildUnit by one level when Run is called, paying the next level's resources from the
 * player inventory. Run does nothing until the unit's current build is complete, and it checks
 * every requirement before removing any. It then records a Build statistic and an AnalManager
 * upgrade event, builds, and refreshes the UpgradeUnitUI through SetSelected. Saving is deferred
 * two frames through a coroutine on this component.
 */
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SimpleUI;
using System.Collections;
using System.Collections.Generic;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions.Concrete
{

    public class BuildUpgradeInteraction : AbstractInteraction
    {
        [SerializeField]
        private BuildType _buildType;

        private BuildItem _buildItem;
        private UpgradeUnitUI _upgradeUnitUI;

        protected override void OnEnable()
        {
            // Set before base.OnEnable so the base already has Upgrade when it runs.
            _interactionType = InteractionType.Upgrade;
            base.OnEnable();
            _upgradeUnitUI = UnityEngine.Object.FindObjectOfType<BuildingShower>().UpgradeUI;
        }

        public override void Run(GameObject interactor)
        {
            _buildItem = null;
            var unit = GetComponent<Core.Building.BuildUnit>();
            // Ignores Run while the unit's current construction is unfinished, so no resources are
            // taken.
            if (!unit.IsCompleteBuilding)
            {
                return;
            }
            List<BuildItem> items = Definitions.GetAll<BuildItem>();
            for (var i = 0; i < items.Count; i++)
            {
                // Takes the first definition one level up with this BuildType; at level 3 it looks
                // for Level 4.
                if (items[i].Level == unit.GetLevel() + 1 && items[i].BuildType == _buildType)
                {
                    _buildItem = items[i];
                    break;
                }
            }

            if (_buildItem == null)
            {
                HUDView.Notify(GameLocalization.Localize("buildingUI_upgradeFull"));
                return;
            }

            Dictionary<string, int> requiredItems = _buildItem.Resources;
            // All counts must pass before any removal: needing 4 planks with 3 held stops here and
            // nothing is taken.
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

            // The statistic and analytics use the new level's Id and are sent after paying and
            // before Build.
            UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().StoreStatitic(SharedLogic.ConcreteSharedLogic.src.Modules.ActionType.Build, _buildItem.Id, 1);
            AnalManager.OnUpgrade(_buildItem.Id, UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);

            unit.Build();
            
            SetSelected(true);
            // The coroutine runs on this component, so deactivating or destroying its GameObject
            // within the two frames stops it and the save is skipped.
            StartCoroutine(SaveBuildAfterFrame());            
        }

        private IEnumerator SaveBuildAfterFrame()
        {
            //No, it not can be one frame, awake/start/enable chain, I hope 2 frame delay will works till we receiver next env
            yield return null;
            yield return null;
            Core.Building.BuildManager.SaveBuilds();
        }

        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            BuildItem nextLvlBuildItem = null;
            List<BuildItem> items = Definitions.GetAll<BuildItem>();
            Core.Building.BuildUnit unit = GetComponent<Core.Building.BuildUnit>();
            for(var i = 0; i < items.Count; i ++)
            {
                // With no next level the UI gets null even while selected.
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
    }
}
