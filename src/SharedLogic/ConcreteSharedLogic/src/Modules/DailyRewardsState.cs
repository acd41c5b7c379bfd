/*
 * Serialized daily-reward progress: the last day number claimed and the claim time in
 * milliseconds.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using MessagePack;

    [MessagePackObject]
    public class DailyRewardsState
    {
        [Key(0)]
        public byte LastRewardDayGetted;
        [Key(1)]
        public long LastTimeRewardGetted;
    }
}
