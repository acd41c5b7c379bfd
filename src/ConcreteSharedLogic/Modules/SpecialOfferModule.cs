/*
 * Keeps one saved record per configured special offer and runs it through delay, show, buy and
 * stop. AfterSetState adds any missing records, and StartOffer starts the delay and activates the
 * offer. FirstShowOffer restarts the show window when the offer is displayed, BuyOffer counts
 * purchases until the config limit stops the offer, and the timer getters turn saved timestamps
 * and config seconds into seconds left.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using JetBrains.Annotations;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject(false)]
    public class SpecialOffer
    {
        [Key(0)]
        public string OfferId;
        [Key(1)]
        public long StartTime;
        /// <summary>
        /// GetActveOffersIds treats -1 here as an offer that is always listed; nothing shown in
        /// this module assigns this field.
        /// </summary>
        [Key(2)]
        public long lifeTime;
        [Key(3)]
        public bool IsActiveOffer;
        [Key(4)]
        public int BuyCounter;
        [Key(5)]
        public bool IsOfferShowed = false;
        [Key(6)]
        public long StartDelayTime = 0;
    }

    public class SpecialOfferModule : ModuleBase<SpecialOfferObject>
    {
        public SpecialOfferModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        [SharedLogicCommand]
        private void AddItem(SpecialOffer offerObj)
        {
            // Adds the record as-is and does not check for duplicates; AfterSetState checks before
            // calling.
            State.SpecialOfferObjets.Add(offerObj);
        }

        [CanBeNull]
        public SpecialOffer GetTimerObject(string offerId)
        {
            return State.SpecialOfferObjets.First(x => x.OfferId == offerId);
        }

        private void AddNewSpecialOffer(SpecialOfferConfig offerConfig)
        {
            var offer = new SpecialOffer
            {
                OfferId = offerConfig.Id,
                StartTime = 0,
                StartDelayTime = 0,
                BuyCounter = 0,
            };
            AddItem(offer);
        }

        public void StartOffer(string offerId)
        {
            // Each lookup uses First, so an offer ID with no record or no config throws.
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            currentOffer.StartDelayTime = SharedTime.GetTimestamp();
            // Pushes StartTime past the delay, so the show window measured by GetShowTimeLeft
            // begins only after DelayTimer seconds.
            currentOffer.StartTime = SharedTime.GetTimestamp() + currentOfferConfig.DelayTimer * 1000;
            currentOffer.IsActiveOffer = true;
        }
        
        public void FirstShowOffer(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            // The show window is measured from the moment the offer is actually shown, not from
            // when it started.
            currentOffer.StartTime = SharedTime.GetTimestamp();
            currentOffer.IsOfferShowed = true;
        }

        public void StopOffer(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);

            currentOffer.BuyCounter = 0;
            currentOffer.IsActiveOffer = false;
            currentOffer.IsOfferShowed = false;
        }
        public void BuyOffer(string offerId)
        {
            // The counter is incremented before the check. Example: with PossibleBuyCounter 3, the
            // third purchase makes the count 3, CanBuyOffer fails, and StopOffer resets the count
            // to 0 and deactivates the offer.
            State.SpecialOfferObjets.First(x => x.OfferId == offerId).BuyCounter += 1;
            if (!CanBuyOffer(offerId))
            {
                StopOffer(offerId);
            }
        }

        /// <summary>
        /// All can be buyed will be left counter less than max
        /// </summary>
        public int BuyCountLeft(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);
            
            // Can be negative if the config limit is lowered below the saved count.
            return currentOfferConfig.PossibleBuyCounter - currentOffer.BuyCounter;
        }

        public bool CanBuyOffer(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            // Buying also requires the offer to have been shown, so a started offer cannot be
            // bought before FirstShowOffer.
            return IsOfferActive(offerId) &&
                   currentOffer.BuyCounter < currentOfferConfig.PossibleBuyCounter && 
                   currentOffer.IsOfferShowed;
        }

        public bool CanShowOffer(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);

            // True only once per activation: after FirstShowOffer sets IsOfferShowed, the offer
            // stays hidden until StopOffer clears it.
            return IsOfferActive(offerId) && GetDelayTimerLeft(offerId) <= 0 && !currentOffer.IsOfferShowed;
        }

        public List<string> GetActveOffersIds()
        {
            var ret = new List<string>();

            foreach (SpecialOffer offer in State.SpecialOfferObjets)
            {
                if ((offer.IsActiveOffer && GetShowTimeLeft(offer.OfferId) > 0) || offer.lifeTime == -1)
                {
                    ret.Add(offer.OfferId);
                }
            }
            return ret;
        }

        public SpecialOffer GetOffer(string offerId)
        {
            return State.SpecialOfferObjets.First(x => x.OfferId == offerId);
        }

        public bool IsOfferActive(string offerId)
        {
            return State.SpecialOfferObjets.First(x => x.OfferId == offerId).IsActiveOffer;
        }
        
        /// <summary>
        /// How long left before first time show
        /// </summary>
        public long GetCooldownTimeLeft(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);
            
            // Cooldown is measured from the end of the show window (StartTime plus Timer seconds),
            // plus CooldownTimer seconds more.
            return GetTimeLeft(currentOffer.StartTime + currentOfferConfig.Timer * 1000, currentOfferConfig.CooldownTimer);
        }

        /// <summary>
        /// How long left before stop showing
        /// </summary>
        public long GetShowTimeLeft(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId); 
            
            return GetTimeLeft(currentOffer.StartTime, currentOfferConfig.Timer);
        }
        
        public long GetDelayTimerLeft(string offerId)
        {
            var currentOffer = State.SpecialOfferObjets.First(x => x.OfferId == offerId);
            var currentOfferConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId); 
            // A zero delay short-circuits, so offers without a delay can show at once.
            if (currentOfferConfig.DelayTimer == 0)
                return 0;
            
            return GetTimeLeft(currentOffer.StartDelayTime, currentOfferConfig.DelayTimer);
        }

        private long GetTimeLeft(long startTime, long timerCounter)
        {
            // Returns whole seconds, truncated. Example: start 5000 and timer 10 give an end of
            // 15000; at 9500 the result is 5500 / 1000 = 5, and at 15000 or later it is 0.
            var time = startTime + timerCounter * 1000;
            var currentTime = SharedTime.GetTimestamp();
            if (currentTime >= time)
            {
                return 0;
            }

            return (time - currentTime) / 1000;
        }
        
        protected override void AfterSetState()
        {
            var specialOfferConfigs = Definitions.GetAll<SpecialOfferConfig>();
            foreach (var specialOfferConfig in specialOfferConfigs)
            {
                // Only offers that have a config but no record get one, so saved progress
                // survives. Records whose config was removed stay in the state.
                if (!State.SpecialOfferObjets.Exists(x => x.OfferId == specialOfferConfig.Id))
                {
                    AddNewSpecialOffer(specialOfferConfig);
                }
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new SpecialOfferObject
            {
                SpecialOfferObjets = new List<SpecialOffer>(),
            };
        }
    }
    [MessagePackObject(false)]
    public class SpecialOfferObject
    {
        [Key(0)]
        public List<SpecialOffer> SpecialOfferObjets;
    }
}
