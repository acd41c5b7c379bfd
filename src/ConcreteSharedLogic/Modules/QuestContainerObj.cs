/*
 * MessagePack record of one quest's progress: its id, completed, reward-taken, tracked, taken and
 * seen flags, and a map of int start counters keyed by int.
 */
using MessagePack;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class QuestContainerObj
    {
        [Key(0)] public int QuestId;
        [Key(1)] public bool IsCompleted;
        [Key(2)] public bool IsRewardTaken;
        [Key(3)] public bool IsTracked;
        [Key(4)] public bool IsTaken;
        [Key(5)] public bool IsSeen;
        [Key(6)] public Dictionary<int, int> StartCounters;
    }
}
