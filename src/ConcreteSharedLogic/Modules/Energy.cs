/*
 * Energy state serialized with MessagePack: current and maximum energy, millisecond timestamps for
 * regeneration, and the reward counter with its window start.
 */
using MessagePack;
using SharedLogic;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class Energy
    {
        [Key(0)] public SafeInt CurrentEnergy;
        [Key(1)] public int MaxEnergy;
        [Key(2)] public long TimeToGetEnergy;
        [Key(3)] public long StartEnergyRefreshTime;
        [Key(4)] public long EnergyRewardTimerStart;
        [Key(5)] public int EnergyRewardCount;
    }
}
