/*
 * An upgrade interaction that finds the build definition one level above the unit's current level
 * for the configured build type. It then reports through the HUD whether the inventory holds every
 * required resource. Run only checks and notifies, and spends nothing.
 */
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using Core.Building;

namespace Core.Interactions.Concrete
{
    public class UpgradeInteraction : AbstractInteraction
    {
        [SerializeField] private BuildType _buildType;
        private BuildItem _buildItem;

        public override bool CanInteract(InteractionType interactionType)
        {
            Debug.Log(interactionType + "_" + InteractionType.Upgrade);
            Debug.Log(InteractionType.Upgrade.HasFlag(interactionType));
            // True when every bit of interactionType is part of Upgrade, e.g. Upgrade
            // itself returns true.
            return (((int) InteractionType.Upgrade) & ((int) interactionType)) == ((int) interactionType);
        }

        public override void Run(GameObject interactor)
        {
            _buildItem = null;
            BuildUnit unit = GetComponent<BuildUnit>();
            var itemsList = Definitions.GetAll<BuildItem>();
            // The first definition in list order with the next level and a matching type is used.
            // A level 2 unit looks for level 3.
            for (int i = 0; i < itemsList.Count; i++)
            {
                if (itemsList[i].Level == unit.GetLevel() + 1 && itemsList[i].BuildType == _buildType)
                {
                    _buildItem = itemsList[i];
                    break;
                }
            }

            // If no next-level definition exists, the unit is already at its highest level.
            if (_buildItem == null)
            {
                HUDView.Notify("Upgrade is full", null);
                return;
            }

            // Each resource key is an item id and its value the required count. A single shortfall
            // stops the check.
            foreach (var item in _buildItem.Resources)
            {
                if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                    .Get<PlayerInventoryModule>().Count(item.Key) < item.Value)
                {
                    HUDView.Notify("Not enought resources :(", null);
                    return;
                }
            }

            HUDView.Notify("Enought resources :)", null);
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }
    }
}
