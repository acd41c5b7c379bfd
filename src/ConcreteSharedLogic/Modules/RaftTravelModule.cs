/*
 * Tracks one raft trip as an origin, a destination, a start timestamp and a fast-travel flag, with
 * island and route tables taken from Definitions. Whether a trip is in progress is derived, not
 * stored: it is while To differs from From and the clock is before StartTime plus the route
 * distance in seconds, divided by 90 when fast. StartTravelTo removes the island's required items
 * and starts a trip, SetFastTravel spends energy and shifts the start time, and EndTravel makes
 * the destination the new origin and pushes events. Routes match in either direction.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.Core;
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The MessagePack keys fix the serialized layout. StartTime is a timestamp in milliseconds,
    /// compared with SharedTime.GetTimestamp against distances multiplied by 1000. From equal to To
    /// means the raft is idle.
    /// </summary>
    [MessagePackObject()]
    public class RaftTravelPositions
    {
        [Key(0)] public string From;
        [Key(1)] public string To;
        [Key(2)] public long StartTime;
        [Key(3)] public bool IsFastTravel;
    }

    public class RaftTravelModule : ModuleBase<RaftTravelPositions>
    {
        /// <summary>
        /// Static, so it is loaded once when the type initializes and shared by every instance;
        /// _allRoutes is loaded per instance at construction.
        /// </summary>
        public static List<Island> _allIslands = Definitions.GetAll<Island>();

        private List<Route> _allRoutes = Definitions.GetAll<Route>();

        /// <summary>
        /// Applied with integer division, so a route shorter than 90 has a fast total time of 0 and
        /// ends at once.
        /// </summary>
        public const int FAST_TRAVEL_MULTIPLIER = 90;

        public RaftTravelModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }



        [SharedLogicCommand]
        internal bool StartTravelTo(string keyName)
        {
            if (GetIsTravel() == false)
            {
                var island = _allIslands.FirstOrDefault(x => x.Id == keyName);
                if (island == null)
                {
                    throw new System.ArgumentException($"keyname {keyName}");
                }

                // An island with no route from here can't be sailed to, and nothing is taken for it.
                if (GetRoute(State.To, keyName) == null)
                {
                    return false;
                }

                //remove custom requirements
                foreach (var requirement in island.Requirements)
                {
                    SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Remove(requirement.Key,
                        requirement.Value);
                }


                // The previous destination becomes the origin. Its island info is dropped before
                // State.To moves on.
                State.From = State.To;
                // First throws if the origin id is not an island.
                Island isl = _allIslands.First(x => x.Id == State.From);

                SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectsModule>()
                    .RemoveIslandInfo(isl.SceneName);

                State.To = keyName;
                State.StartTime = SharedTime.GetTimestamp();
                OnStateChanged(true);

                return true;
            }

            return false;
        }

        public string CurrentSceneName()
        {
            return _allIslands.Find(c => c.Id == State.To).SceneName;
        }

        [SharedLogicCommand]
        internal void EndTravel()
        {
            State.From = State.To;
            OnStateChanged(false);

            State.IsFastTravel = false;

            OnIslandReached(State.To);
        }

        [SharedLogicCommand]
        internal void SetFastTravel(int energyNeeded = 0)
        {
            // If the energy cannot be spent nothing changes. Called while idle, it only sets the
            // flag, which StartTravelTo leaves set, so the next trip runs fast until EndTravel
            // clears it.
            if (SharedLogic.Get<EnergyModule>().SpendEnergy(energyNeeded))
            {
                if (GetIsTravel())
                {
                    // This shifts StartTime so that the time already elapsed on the normal route
                    // maps to the same fraction on the fast one. The shift is elapsed times 1000
                    // times 89/90. For example, with a distance of 900 and 600 seconds left,
                    // elapsed is 300, so StartTime moves by 300000 - 3333 ms. GetTotalTime then
                    // reports 10 seconds, of which 6.7 are left.
                    var diff = ((GetRoute(GetFromTravel(), GetToTravel()).Distance) -
                                GetTimeLeft()) * 1000;
                    State.StartTime += diff;
                    State.StartTime -= (diff / FAST_TRAVEL_MULTIPLIER);
                }


                State.IsFastTravel = true;
            }
        }

        public bool GetIsFastTravel()
        {
            return State.IsFastTravel;
        }

        /// <summary>
        /// Whole seconds, truncated by integer division: a distance of 900 gives 900 normally and
        /// 10 when fast.
        /// </summary>
        public int GetTotalTime()
        {
            var fastTravelMultiplier = State.IsFastTravel ? FAST_TRAVEL_MULTIPLIER : 1;
            return GetRoute(State.From, State.To).Distance / fastTravelMultiplier;
        }

        /// <summary>
        /// Whole seconds left, truncated, and 0 when idle or past the end.
        /// </summary>
        public long GetTimeLeft()
        {
            var fastTravelMultiplier = State.IsFastTravel ? FAST_TRAVEL_MULTIPLIER : 1;

            if (GetIsTravel() == false)
            {
                return 0;
            }

            var endTime = State.StartTime + ((GetRoute(State.From, State.To).Distance) / fastTravelMultiplier) * 1000;
            var curTime = SharedTime.GetTimestamp();

            if (curTime > endTime)
            {
                return 0;
            }

            return (endTime - curTime) / 1000;
        }

        public string GetFromTravel()
        {
            return State.From;
        }

        public string GetToTravel()
        {
            return State.To;
        }

        /// <summary>
        /// Milliseconds left, clamped to 0.
        /// </summary>
        public long GetRemainedTravelTimeInMS()
        {
            var curTinme = SharedTime.GetTimestamp();
            var timeInMS = State.StartTime + GetTotalTime() * 1000 - curTinme;
            if (timeInMS > 0)
                return timeInMS;
            return 0;
        }

        public bool GetIsTravel()
        {
            if (State.To == State.From)
                return false;

            // Example: StartTime 1,000,000 and distance 60 give an end of 1,060,000, so travel
            // lasts while the clock is below that.
            long endTime = State.StartTime + GetTotalTime() * 1000;
            return SharedTime.GetTimestamp() < endTime;
        }

        /// <summary>
        /// Tries a route stored as from→to, then one stored as to→from, so routes work both ways;
        /// returns null if neither exists.
        /// </summary>
        public Route GetRoute(string from, string to)
        {
            return _allRoutes.Where(x => x.From == from).FirstOrDefault(x => x.To == to) ??
                   _allRoutes.Where(x => x.To == from).FirstOrDefault(x => x.From == to);
        }

        public Route TravelRoute()
        {
            return _allRoutes.Where(x => x.From == State.From).FirstOrDefault(x => x.To == State.To) ??
                   _allRoutes.Where(x => x.To == State.From).FirstOrDefault(x => x.From == State.To);
        }

        public Route TravelRoute(string to)
        {
            return _allRoutes.Where(x => x.From == State.From).FirstOrDefault(x => x.To == to) ??
                   _allRoutes.Where(x => x.To == State.From).FirstOrDefault(x => x.From == to);
        }

        private void OnStateChanged(bool isTravel)
        {
            SharedLogic.EventManager.PushEvent(new RaftTravelStateChangedEvent(isTravel));
        }

        private void OnIslandReached(string island)
        {
            SharedLogic.EventManager.PushEvent(new IslandReachedEvent(island));
        }

        /// <summary>
        /// Back to the default state: both ends at the home island, StartTime 0 and the fast flag
        /// unset.
        /// </summary>
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new RaftTravelPositions()
            {
                From = "region1_home",
                To = "region1_home",
                StartTime = 0,
            };
        }
    }
}
