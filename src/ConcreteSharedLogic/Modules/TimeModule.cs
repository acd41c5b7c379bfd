/*
 * Stores the time the game logic first started and reports how much time has passed since then,
 * using SharedTime timestamps. The start time is set when default state is made or on Reset. If
 * the loaded value is zero, the first read fills it in.
 */
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    public class TimeModule : ModuleBase<TimeStorage>
    {
        public TimeModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        internal long GetTimeSinceStart()
        {
            var startTime = GetStartTime();
            return SharedTime.GetTimestamp() - startTime;
        }

        internal long GetStartTime()
        {
            // A loaded state with StartTime 0 gets the current time on first read, so
            // GetTimeSinceStart returns 0 rather than the whole timestamp.
            if (State.StartTime == 0)
                State.StartTime = SharedTime.GetTimestamp();
            return State.StartTime;
        }
        [SharedLogicCommand]
        internal void Reset()
        {
            // Restarts the elapsed-time count from the current timestamp.
            MakeDefaultStateProtected();
        }
        protected override void MakeDefaultStateProtected()
        {
            State = new TimeStorage
            {
                StartTime = SharedTime.GetTimestamp(),
            };

        }
    }

    [MessagePackObject(false)]
    public class TimeStorage
    {
        [Key(0)] public long StartTime;

    }
}
