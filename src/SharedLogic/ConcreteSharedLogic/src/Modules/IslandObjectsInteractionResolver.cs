/*
 * Resolves the outcomes of player interaction with island objects. It grants an object's drop to
 * the player inventory, with notifications, statistics and analytics, and moves a storage's stacks
 * into mail storage. It also predicts whether an object's drop fits in the inventory, using a
 * per-id cache of the drop's most likely item.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.Modules;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UI.PlayerControls;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class IslandObjectsInteractionResolver : ModuleBase<EmptyState>
    {
        public IslandObjectsInteractionResolver(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Static, so it is shared by all instances. Entries are only added, so each id's likely
        /// item is computed once and then reused.
        /// </summary>
        static Dictionary<string, string> _cachedDrops = new Dictionary<string, string>();

        /// <summary>
        /// Reaches the core through the UnitySharedLogic singleton. Each non-empty stack goes to
        /// mail storage with the source "Chest", a Get statistic and a notification. This method
        /// does not remove the stacks from the source storage.
        /// </summary>
        internal void DropFromObjectStorageToMailStorage(int storageID)
        {
            var storageElements = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>()
                .GetAllElements(storageID);

            var mailStorageModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                .Get<MailStorageModule>();
            foreach (var element in storageElements)
            {
                if (!element.IsEmpty())
                {
                    mailStorageModule.AddItem(element.ItemId, element.Count, "Chest", false, -1L);
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>()
                        .StoreStatitic(ActionType.Get, element.ItemId, element.Count);
                    HUDView.Notify(string.Format(GameLocalization.Localize("placed_to_mail_storage_key_format"),
                        element.Count, string.Empty, element.Item.LoadIcon()), null);
                }
            }
        }

        /// <summary>
        /// For each drop entry, the inventory's Add returns how many it accepted; the remainder is
        /// reported as not added. For example, a count of 5 with 3 accepted gives one "added 3"
        /// notice and one "not added 2" notice.
        /// </summary>
        [SharedLogicCommand]
        internal void OnFinishInteractWith(string id)
        {
            var item = Definitions.GetIIslandSpawnable(id) as IslandPrefabs;

            var drop = this.SharedLogic.Get<DropModule>().GetDrop(item.DropId);
            foreach (var dropItem in drop.Items)
            {
                var itemDef = Definitions.Get<GameItem>(dropItem.ID);

                var addedBag = this.SharedLogic.Get<PlayerInventoryModule>().Add(dropItem.ID, dropItem.Count, 0,
                    dropItem.DurabilityMult);
                if (addedBag > 0)
                    this.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest,dropItem.ID, addedBag);
                
                var added = dropItem.Count - addedBag;
                // Notices are suppressed while the inventory view is the last active sibling.
                // Statistics and analytics are still recorded.
                var notNotify = !SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.IsLastActiveSibling<SimpleUI.Inventory.InventoryView>();
                if(addedBag > 0)
                {
                    if (notNotify)
                        HUDView.Notify(string.Format(GameLocalization.Localize("added_key_format"), addedBag, GameLocalization.Localize(itemDef.GetNameKey())), itemDef.LoadIcon());

                    Anal.AnalManager.OnInteracted(id, itemDef.Id.ToString(), addedBag,
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<global::ConcreteSharedLogic.Modules.ExperienceModule>()
                            .GetLvl(), SceneNames.CurrentScene);
                }
                if (added > 0 && notNotify)
                {
                    HUDView.Notify(string.Format(GameLocalization.Localize("not_added_key_format"), added, GameLocalization.Localize(itemDef.GetNameKey())), itemDef.LoadIcon());
                }
            }

            // Recorded once per call, whether or not anything fit.
            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, id, 1);
            SharedLogic.EventManager.PushEvent(new FinishInteractEvent(id));
        }


        /// <summary>
        /// Checks room only for the drop's most likely item, not for every item the drop can
        /// contain.
        /// </summary>
        public bool CanBeDropPickupedToInventory(string id)
        {
            var item = Definitions.GetIIslandSpawnable(id) as IslandPrefabs;

            if (!_cachedDrops.ContainsKey(id))
                _cachedDrops.Add(id, SharedLogic.Get<DropModule>().GetMostPossibleItemIdInDrop(item.DropId));

            if (SharedLogic.Get<PlayerInventoryModule>().FreeCountFor(_cachedDrops[id])>0)
                return true;
            return false;
        }
    }
}
