/*
 * Tracks, for each shop resource, a purchase count and a refresh start time, held as ShopElement
 * entries keyed by the hash of the resource id. Entries are created for every ShopResource
 * definition after state is set. Purchases and ad views raise the count through PurchaseItem and
 * push PurchaseElementEvent. Availability combines the buy limit (-1 means unlimited) with a
 * refresh timer that restarts only on ad views.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject()]
    public class ShopElement
    {
        /// <summary>
        /// Millisecond timestamp of the last ad view; 0 means none, so the timer has already run
        /// out.
        /// </summary>
        [Key(0)] public long StartRefresh;
        [Key(1)] public int PurchaseTimes;
        [Key(2)] public int Id;
    }

    public class ShopModule : ModuleBase<AllShopElements>
    {
        public ShopModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Adds an element with zero count and zero refresh time only when none with this hash
        /// exists, so repeated calls do not create duplicates.
        /// </summary>
        [SharedLogicCommand]
        private void SetShopElement(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            if (!State.AllElements.Exists(x => x.Id == hashItemId))
            {
                State.AllElements.Add(new ShopElement()
                {
                    Id = hashItemId,
                    PurchaseTimes = 0,
                    StartRefresh = 0
                });
            }
        }

        /// <summary>
        /// Replaces every list entry with a matching Id by the given element.
        /// </summary>
        [SharedLogicCommand]
        private void PurchaseItem(ShopElement element)
        {
            for (int i = 0; i < State.AllElements.Count; i++)
            {
                if (State.AllElements[i].Id == element.Id)
                {
                    State.AllElements[i] = element;
                }
            }
        }

        public void SetElement(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            if (!State.AllElements.Exists(x => x.Id == hashItemId))
            {
                SetShopElement(resource);
            }
        }

        internal void UpdateItems()
        {
            foreach (var resource in global::ConcreteSharedLogic.src.Items.Definitions.GetAll<global::ConcreteSharedLogic.src.Items.ShopResource>())
            {
                SetElement(resource);
            }
        }

        /// <summary>
        /// Starts the refresh timer now and counts one purchase. Expects the element to exist, as
        /// UpdateItems creates elements after state is set.
        /// </summary>
        public void WatchAdElement(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            var item = State.AllElements.Find(x => x.Id == hashItemId);
            item.StartRefresh = SharedTime.GetTimestamp();
            item.PurchaseTimes += 1;
            PurchaseItem(item);
            SharedLogic.EventManager.PushEvent(new PurchaseElementEvent(resource));
        }

        /// <summary>
        /// Counts a purchase without touching StartRefresh, so ordinary purchases do not restart
        /// the timer.
        /// </summary>
        public void PurchaseElement(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            var item = State.AllElements.Find(x => x.Id == hashItemId);
            item.PurchaseTimes += 1;
            PurchaseItem(item);
            SharedLogic.EventManager.PushEvent(new PurchaseElementEvent(resource));
        }

        public void PurchaseElement(string resourceId)
        {
        }
        
        /// <summary>
        /// Example: with a limit of 3, two purchases give true and three give false. A limit of -1
        /// always gives true.
        /// </summary>
        public bool CanBuyCounter(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            var timeInfo = State.AllElements.Find(x => x.Id == hashItemId);
           
            return timeInfo.PurchaseTimes < resource.PossibleBuyCounter || resource.PossibleBuyCounter == -1;
        }
        
        /// <summary>
        /// Returns -1 for an unlimited resource, otherwise the limit minus purchases, for example 5
        /// - 2 = 3.
        /// </summary>
        public int BuyCounterLeft(global::ConcreteSharedLogic.src.Items.ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            if (resource.PossibleBuyCounter == -1)
            {
                return -1;
            }

            var timeInfo = State.AllElements.Find(x => x.Id == hashItemId);
            if (resource.PossibleBuyCounter > -1)
            {
              return  resource.PossibleBuyCounter - timeInfo.PurchaseTimes;
            }

            return -1;
        }

        public int GetAvailableCount(IEnumerable<ShopResource> definitions)
        {
            int counter = 0;
            foreach (var resource in definitions)
            {
                if (IsAvailable(resource))
                {
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// Available when the buy limit is not reached and the refresh timer has run out.
        /// </summary>
        public bool IsAvailable(ShopResource resource)
        {
            bool timeLeft = GetTimeLeft(resource) <= 0;
            
            return CanBuyCounter(resource) && timeLeft;
        }

        /// <summary>
        /// Counts only enabled ad resources of the given shop type; the overload below counts them
        /// across all shop types.
        /// </summary>
        public int GetAvailableAdsCount(string shopType)
        {
            var all = Definitions.GetAll<ShopResource>().Where(res =>
                res.ShopType == shopType
                && res.Ads && res.Enabled);
            return GetAvailableCount(all);
        }

        public int GetAvailableAdsCount()
        {
            var all = Definitions.GetAll<ShopResource>().Where(res =>
                 res.Ads && res.Enabled);
            return GetAvailableCount(all);
        }

        public long GetTimeLeft(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();
            var timeInfo = State.AllElements.Find(x => x.Id == hashItemId);
            return GetTimeLeft(timeInfo.StartRefresh, resource.RefreshTimer);
        }

        /// <summary>
        /// Example: start 1000000 ms and 60 s give an end of 1060000. At 1030500 the result is
        /// 29500 / 1000 = 29. Integer division drops the fraction, so the last partial second
        /// yields 0, which IsAvailable treats as elapsed.
        /// </summary>
        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            long endTime = startTime + itemDurationSec * 1000;
            long currentTime = SharedTime.GetTimestamp();
            if (currentTime >= endTime)
            {
                return 0;
            }
            long timeDelta = (endTime - currentTime) / 1000;
            return timeDelta;
        }


        /// <summary>
        /// Makes sure every ShopResource definition has an element once state is loaded or created.
        /// </summary>
        protected override void AfterSetState()
        {
            UpdateItems();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new AllShopElements()
            {
                AllElements = new List<ShopElement>(),
            };
        }
    }
}
