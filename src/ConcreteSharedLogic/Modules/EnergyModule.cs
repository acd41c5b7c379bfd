/*
 * Tracks player energy that regenerates over time, one point per TimeToGetEnergy milliseconds up
 * to MaxEnergy. Regeneration is applied lazily: every read goes through RefreshEnergy, which
 * converts elapsed time into whole points and advances StartEnergyRefreshTime by exactly the time
 * those points used. Spending, buying and reward grants change CurrentEnergy and may restart the
 * refresh timer. Reward grants are limited to MAX_ENERGY_REWARD_COUNT per 24-hour window, and the
 * window starts with the first grant.
 */
using ConcreteSharedLogic.src.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    public class EnergyModule : ModuleBase<Energy>
    {
        public const int MAX_ENERGY_REWARD_COUNT = 5;
        /// <summary>
        /// 24 hours in milliseconds, which is 86,400,000.
        /// </summary>
        public const int ENERGY_REWARD_TIMER_MILLISECONDS = 1000 * 60 * 60 * 24;

        public EnergyModule(SharedLogicCore sharedLogic) : base(sharedLogic) {

            
        }

        /// <summary>
        /// Restarts the refresh timer only when energy was at or above 50 before this change. 50 is
        /// a literal here, not State.MaxEnergy. This lets regeneration count from the moment energy
        /// first drops below full, not from an old timestamp.
        /// </summary>
        private void SetCurrentEnergy(int energy)
        {
            if (State.CurrentEnergy.Value >= 50)
            {
                State.StartEnergyRefreshTime = SharedTime.GetTimestamp(true);
            }
            
            State.CurrentEnergy.Value = energy;
        }
        
        [SharedLogicCommand]
        internal void BuyEnergy(int energy) {
            int val = State.CurrentEnergy.Value + energy;
            State.CurrentEnergy.Value = SomeUtils.Clamp(val, 0, State.MaxEnergy);
            
            if (State.CurrentEnergy.Value < State.MaxEnergy)
            {
                State.StartEnergyRefreshTime = SharedTime.GetTimestamp(true);
            }
        }

        [SharedLogicCommand]
        internal bool SpendEnergy(int energy) {
            if (energy==0)
                return true;
            State.CurrentEnergy.Value = GetCurrentEnergy();
            if (State.CurrentEnergy.Value < energy)
                return false;

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.SpendEnergy, "energy", energy);
            
            SetCurrentEnergy(State.CurrentEnergy.Value - energy);
            return true;
        }

        public int GetCurrentEnergy() {
            return RefreshEnergy();
        }
        
        /// <summary>
        /// Counts whole TimeToGetEnergy intervals elapsed since StartEnergyRefreshTime, capped at
        /// MaxEnergy. For example, with a 300000 ms interval and now = start + 760000, two points
        /// are added and the start moves to start + 600000, so the leftover 160000 ms carries over.
        /// An interval that ends exactly at now is not counted yet.
        /// </summary>
        private int RefreshEnergy() {
            long refreshTimeStamp = State.StartEnergyRefreshTime;
            long currentTimeStamp = SharedTime.GetTimestamp(true);

            int refreshCount = 0;
            // At or above max, nothing is updated, including the timer.
            if (State.CurrentEnergy.Value >= State.MaxEnergy) {
                return State.MaxEnergy;
            }
            while (true) {
                if (State.MaxEnergy <= refreshCount) { break; }
                if (refreshTimeStamp + State.TimeToGetEnergy >= currentTimeStamp) { break; }
                refreshCount++;
                refreshTimeStamp += State.TimeToGetEnergy;
            }

            if (refreshCount == 0) {
                return State.CurrentEnergy.Value;
            }

            int newEnergy = State.CurrentEnergy.Value + refreshCount;
            SetCurrentEnergy(State.MaxEnergy > newEnergy ? newEnergy : State.MaxEnergy);
            // Must follow SetCurrentEnergy, which may have set the timer to now. This overwrite
            // keeps the partial interval.
            State.StartEnergyRefreshTime = refreshTimeStamp;
            return State.CurrentEnergy.Value;
        }

        /// <summary>
        /// Returns seconds. The missing points times the interval, minus the time elapsed since the
        /// refresh start. For example, max 50, current 48 and a 300 s interval give 600 s; with 120
        /// s elapsed the result is 480. GetCurrentEnergy runs first, so passedTime uses the
        /// already-advanced start.
        /// </summary>
        public double GetTimeToRefreshAllEnergy() {
            long refreshAllEnergy = State.TimeToGetEnergy * (State.MaxEnergy - GetCurrentEnergy()) / 1000;
            long passedTime = (SharedTime.GetTimestamp(true) - State.StartEnergyRefreshTime) / 1000;
            return refreshAllEnergy - passedTime;
        }

        /// <summary>
        /// Reduces the total remaining time modulo one interval in seconds. For example, 480 with a
        /// 300 s interval gives 180, and 600 gives 0.
        /// </summary>
        public int GetTimeTillNextEnergy()
        {
            if (State.MaxEnergy == GetCurrentEnergy())
                return 0;
            
            double numberToCalc = GetTimeToRefreshAllEnergy();
            if (numberToCalc == 0)
                return 0;
            
            long tillNextEnergy = State.TimeToGetEnergy / 1000;
            while (tillNextEnergy <= numberToCalc)
            {
                numberToCalc -= tillNextEnergy;
            }
            
            return (int)numberToCalc;
        }

        public int GetMaxEnergy() {
            return State.MaxEnergy;
        }

        /// <summary>
        /// Defaults: max 50, one point per 300000 ms, starting full.
        /// </summary>
        protected override void MakeDefaultStateProtected() {
            State = new Energy() {
                CurrentEnergy = new SafeInt(),
                MaxEnergy = 50,
                TimeToGetEnergy = 300000,
                EnergyRewardCount = 0
            };
            State.CurrentEnergy.Value = State.MaxEnergy;
        }

        /// <summary>
        /// Has a side effect. Once 24 hours have passed since the window start, the count resets
        /// and the method returns true. Otherwise up to 5 rewards are allowed per window.
        /// </summary>
        internal bool CanGetBuyEnergyReward()
        {
            Debug.Log($"CanGetBuyEnergyReward. EnergyRewardCount {State.EnergyRewardCount}. IsTimeToResetEnergyRewardCount {IsTimeToResetEnergyRewardCount()}");
            if (IsTimeToResetEnergyRewardCount())
            {
                ResetEnergyRewardCount();
                return true;
            }

            return State.EnergyRewardCount < MAX_ENERGY_REWARD_COUNT;
        }

        private bool IsTimeToResetEnergyRewardCount()
        {
            long timeStart = State.EnergyRewardTimerStart;
            long currentTimeStamp = SharedTime.GetTimestamp(true);
            
            return timeStart + ENERGY_REWARD_TIMER_MILLISECONDS < currentTimeStamp;
        }

        private void ResetEnergyRewardCount()
        {
            State.EnergyRewardCount = 0;
        }

        /// <summary>
        /// Grants the energy through BuyEnergy and so respects the clamp. A count of 0, at first
        /// use or after a reset, opens a new 24-hour window stamped now.
        /// </summary>
        internal void AddEnergyReward(int energy)
        {
            BuyEnergy(energy);
            
            if (State.EnergyRewardCount == 0)
            {
                State.EnergyRewardTimerStart = SharedTime.GetTimestamp(true);
            }
            
            State.EnergyRewardCount++;
        }
    }
}
