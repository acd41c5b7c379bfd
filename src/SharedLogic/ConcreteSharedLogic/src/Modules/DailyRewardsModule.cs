/*
 * Runs a monthly calendar of daily rewards: the reward for day N is mailed to the player once that
 * calendar date has come. Claims go in order, one day number per calendar date, and a new month
 * starts over from day 1. The state stores the last day number claimed and the claim time.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System;
    using global::SharedLogic.SharedLogic.src.Core;
    using global::SharedLogic.ConcreteSharedLogic.src.Items;
    using global::ConcreteSharedLogic.src.Items;
    using global::ConcreteSharedLogic.Modules;
    using Anal;
    using JM.LinqFaster;
    using global::SharedLogic.Core;

    public class DailyRewardsModule : ModuleBase<DailyRewardsState>
    {
        public DailyRewardsModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        public long TimeToNextReward()
        {
            // Returns 0 when the last claim fell on an earlier date, otherwise the time until the
            // next midnight; a claim today with now at 23:30 gives 1,800,000 ms.
            DateTime lastDate = SharedTime.DateTimeFromMs(State.LastTimeRewardGetted);
            DateTime now = SharedTime.DateTimeFromMs(SharedTime.GetTimestamp());

            var nextDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            if (now.Date != lastDate.Date) return 0;
            nextDate = nextDate.AddDays(1);
            var timeMs = (long)(nextDate - now).TotalMilliseconds;
            return timeMs;
        }

        public long TimeToGetReward(byte rewardDay)
        {
            if (IsRewardGetted(rewardDay)) return 0;
            var lastDay = State.LastRewardDayGetted;
            DateTime lastDate = SharedTime.DateTimeFromMs(State.LastTimeRewardGetted);
            DateTime now = SharedTime.DateTimeFromMs(SharedTime.GetTimestamp());
            // A new month restarts the count, so day 1 is the next one due.
            if (lastDate.Month != now.Month) lastDay = 0;
            var daysToReward = (rewardDay - lastDay);
            if (daysToReward == 1) return TimeToNextReward();
            // With lastDay 3, rewardDay 6 and two hours left today, the result is two hours plus
            // two full days.
            var timeMs = TimeToNextReward() + ((long)TimeSpan.FromDays(1).TotalMilliseconds * (daysToReward - 1));
            return timeMs;
        }

        public bool IsRewardGetted(byte rewardDay)
        {
            DateTime now = SharedTime.DateTimeFromMs(SharedTime.GetTimestamp());
            DateTime lastDate = SharedTime.DateTimeFromMs(State.LastTimeRewardGetted);
            // Claims from an earlier month count as not taken.
            if (now.Month != lastDate.Month) return false;
            return rewardDay > 0 && rewardDay <= State.LastRewardDayGetted;
        }

        public bool CanGetReward(byte rewardDay)
        {
            DateTime now = SharedTime.DateTimeFromMs(SharedTime.GetTimestamp());
            DateTime nextDate = SharedTime.DateTimeFromMs(State.LastTimeRewardGetted);
            // Given how TimeToGetReward works, only day lastDay+1 can come within the one-second
            // margin, so days are claimed one by one, each on a new date.
            if (!IsRewardGetted(rewardDay) &&
                 (TimeToGetReward(rewardDay) <= TimeSpan.FromSeconds(1).TotalMilliseconds) &&
                 (rewardDay <= DateTime.DaysInMonth(now.Year, now.Month)) &&
                 (now.Day >= rewardDay) &&
                 (now.Month == nextDate.Month || rewardDay == 1)) return true;
            return false;
        }

        internal bool GetReward(byte rewardDay)
        {
            // A day that cannot be claimed returns false and changes nothing.
            if (!CanGetReward(rewardDay)) return false;
            var rewardItems = Definitions.GetAll<DailyRewardConfig>().FirstF(c => c.Day == rewardDay)
                .Reward;

            foreach (var item in rewardItems)
            {
                SharedLogic.Get<MailStorageModule>().AddItem(item.Key, item.Value, "DailyReward", false, 2592000L);
            }
            AnalManager.DayilyRewardGet(rewardDay, rewardItems, SharedLogic.Get<ExperienceModule>().GetLvl());

            // Recording the day and time after the items are mailed drives both IsRewardGetted and
            // TimeToNextReward.
            State.LastRewardDayGetted = rewardDay;
            State.LastTimeRewardGetted = SharedTime.GetTimestamp();

            return true;
        }
    }
}
