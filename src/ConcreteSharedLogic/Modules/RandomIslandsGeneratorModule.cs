/*
 * Tracks random islands in a serialized dictionary: it switches them on for a lifetime, switches
 * them off, and works out when they may respawn. SetIsland registers a name once, and
 * StartRandomIsland stamps the start time and pushes IslandShowEvent. CheckAllIslands deactivates
 * expired islands unless the raft is heading to them; deactivation pushes IslandDeactivateEvent,
 * clears saved island objects by scene name and disables trading for trader islands. AfterSetState
 * fills the island lookup and scene tables that these methods read. The class also evaluates
 * configured conditions against other modules' data.
 */
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using static StartTripUI;
using CompareType = ConfigUtils.CompareType;
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject(false)]
    public class RandomGenIsland
    {
        /// <summary>
        /// MessagePack stores these fields by key number, so changing a number breaks reading of
        /// existing saved data.
        /// </summary>
        [Key(0)] public string Name;
        /// <summary>
        /// Seconds the island stays up after StartTime; GetTimeLeft multiplies it by 1000 to add it
        /// to the millisecond-scale timestamp.
        /// </summary>
        [Key(1)] public int LifeTime;
        [Key(2)] public long StartTime;
        [Key(3)] public bool IsActive;
        /// <summary>
        /// Extra seconds after the lifetime ends before GetTimeToSpawnLeft reports that the island
        /// can spawn again.
        /// </summary>
        [Key(4)] public long RefreshTimer;
        /// <summary>
        /// When set, GetTimeLeft reports 0 even though IsActive is still true, so CheckAllIslands
        /// deactivates the island on its next pass.
        /// </summary>
        [Key(5)] public bool ForceDeactivate;
    }

    [MessagePackObject(false)]
    public class RandomIslands
    {
        /// <summary>
        /// Keys are the dictionary's count at insertion time, so islands get 0, 1, 2 and so on in
        /// registration order.
        /// </summary>
        [Key(0)] public Dictionary<int, RandomGenIsland> AllRandomIslands;
    }

    public class RandomIslandsGeneratorModule : ModuleBase<RandomIslands>
    {
        private List<string> _randomIslands;
        private Dictionary<string, string> _islandNameToSceneName;
        public RandomIslandsGeneratorModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }
        private Dictionary<string, Island> _islands;

        [SharedLogicCommand]
        void SetNewIsland(string name)
        {
            // New islands start inactive with zero times, so GetTimeLeft returns 0 for them until
            // StartRandomIsland runs.
            var testIsland = new RandomGenIsland
            {
                Name = name,
                LifeTime = 0,
                StartTime = 0,
                IsActive = false,
                RefreshTimer = 0,
            };
            State.AllRandomIslands.Add(State.AllRandomIslands.Count, testIsland);
        }

        /// <summary>
        /// This func needs for disable SpawnTimer for some islands.
        /// Events islands need more control.
        /// </summary>
        public bool IsSceneRandomIsland(string sceneName)
        {
            // Compares against scene names gathered in AfterSetState, not island IDs.
            for (int i = 0; i < _randomIslands.Count; i++)
            {
                if (_randomIslands[i] == sceneName)
                    return true;
            }
            return false;
        }

        public void SetIsland(string name)
        {
            // Registration is idempotent: a name already present anywhere in the dictionary is not
            // added a second time.
            foreach (KeyValuePair<int, RandomGenIsland> keyValuePair in State.AllRandomIslands)
            {
                if (keyValuePair.Value.Name == name)
                    return;
            }
            SetNewIsland(name);
        }

        public void StartRandomIsland(string name, int lifetime, int refreshTimer)
        {
            foreach (var keyValuePair in State.AllRandomIslands)
            {
                if (keyValuePair.Value.Name == name)
                {
                    keyValuePair.Value.LifeTime = lifetime;
                    keyValuePair.Value.StartTime = SharedTime.GetTimestamp();

                    // The trade island is created only on a switch from inactive to active;
                    // restarting an island that is already active just resets its timers.
                    if (!keyValuePair.Value.IsActive && _islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland)
                        SharedLogic.Get<TradeIslandModule>().CreateNew();

                    keyValuePair.Value.IsActive = true;
                    keyValuePair.Value.ForceDeactivate = false;
                    keyValuePair.Value.RefreshTimer = refreshTimer;

                    // The show event is pushed on every start, including restarts of an active
                    // island.
                    SharedLogic.EventManager.PushEvent(new IslandShowEvent(name));

                    break;
                }
            }
        }

        public void DeactivateRandomIsland(string name)
        {
            foreach (var keyValuePair in State.AllRandomIslands)
            {
                if (keyValuePair.Value.Name == name)
                {
                    keyValuePair.Value.IsActive = false;
                    keyValuePair.Value.ForceDeactivate = false;

                    SharedLogic.EventManager.PushEvent(new IslandDeactivateEvent(name));
                    // The scene-name map only holds islands that have a RandomIslandConfig, and
                    // clearing is keyed by scene name, not by island name.
                    SharedLogic.Get<IslandObjectsModule>().RemoveIslandInfo(_islandNameToSceneName[name], true);

                    if (_islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland)
                        SharedLogic.Get<TradeIslandModule>().ForceDisable();


                    break;
                }
            }
        }

        public void CheckAllIslands()
        {
            foreach (var keyValuePair in State.AllRandomIslands)
            {
                // Skips the island the raft is travelling to, so its lifetime can run out without
                // it vanishing mid-trip. DeactivateRandomIsland changes only the island object,
                // not the dictionary, so the loop keeps enumerating.
                if (GetTimeLeft(keyValuePair.Value.Name) <= 0 && keyValuePair.Value.IsActive && SharedLogic.Get<RaftTravelModule>().GetToTravel() != keyValuePair.Value.Name)
                    DeactivateRandomIsland(keyValuePair.Value.Name);
            }
        }

        internal void DeactivateTraderIslands()
        {
            // Only flags trader islands with ForceDeactivate; the actual switch-off happens later
            // in CheckAllIslands.
            foreach (KeyValuePair<string, Island> valuePair in _islands.Where(x => x.Value.IslandType == IslandType.TraderIsland))
            {
                ForceDeactivateIsland(valuePair.Value.Id);
            }
        }

        /// <summary>
        /// Need for case: Player traveling to island and just coming back. In that case island will be active for some time.
        /// Use this func before coming back to base on that island.
        /// </summary>
        public void ForceDeactivateIsland(string name)
        {
            State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value.ForceDeactivate = true;
        }

        /// <summary>
        /// Island is active even when its gameObject is not created and after player reach island.
        /// </summary>
        public bool GetIslandActive(string name)
        {
            return State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value.IsActive;
        }

        public int GetAcitveIslandCount()
        {
            // Counts islands by their IsActive flag alone, so a force-deactivated island still
            // counts until CheckAllIslands turns it off.
            return State.AllRandomIslands.Where(x => x.Value.IsActive).Count();
        }

        /// <summary>
        /// Island time will be > 0 when we going to this island.
        /// </summary>
        public int GetTimeLeft(string name)
        {
            var island = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name);

            if (!GetIslandActive(island.Value.Name) || island.Value.ForceDeactivate)
                return 0;

            // Example: StartTime 10000 and LifeTime 60 give an end of 70000; at timestamp 40000
            // the result is (70000 - 40000) / 1000 = 30 seconds.
            var confWaitTime = island.Value.StartTime + (island.Value.LifeTime) * 1000;
            if (confWaitTime > SharedTime.GetTimestamp())
            {
                return (int)(confWaitTime - SharedTime.GetTimestamp()) / 1000;
            }

            return 0;
        }

        /// <summary>
        /// Checking if island can be reactivated after lifetime is ended.
        /// </summary>
        public int GetTimeToSpawnLeft(string name)
        {

            var island = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value;

            // Adds RefreshTimer after the lifetime. Example: StartTime 10000, LifeTime 60 and
            // RefreshTimer 30 give 100000; at 80000 the island can spawn in 20 seconds. This check
            // does not look at IsActive.
            var waitTime = island.StartTime + (island.LifeTime) * 1000 + island.RefreshTimer * 1000;

            Debug.Log($" cannot spawn island {name} {waitTime > SharedTime.GetTimestamp()} and timer is {(int)(waitTime - SharedTime.GetTimestamp()) / 1000}");
            if (waitTime > SharedTime.GetTimestamp())
            {
                return (int)(waitTime - SharedTime.GetTimestamp()) / 1000;
            }

            return 0;
        }

        public bool CheckConditionByType(Condition cond)
        {
            // Never fails every condition before its type is examined.
            if (cond.CompareType == CompareType.Never)
                return false;

            switch (cond.ConditionType)
            {
                case ActionType.PlayerEnergy:
                    return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<EnergyModule>().GetCurrentEnergy(), cond.Counter);
                case ActionType.Buildings:
                    // Ignores CompareType: the condition holds if any built container's BuildID
                    // equals Counter.
                    return SharedLogic.Get<BuildModule>().GetContainers().ToList().Exists(x => x.BuildID == cond.Counter);
                case ActionType.PlayerLevel:
                    return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<ExperienceModule>().GetLvl(), cond.Counter);
                // Quest completion is never satisfied through this check.
                case ActionType.QuestComplete:
                    return false;
                case ActionType.Travel:
                    return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, cond.CompareId), cond.Counter);
                case ActionType.Interact:
                case ActionType.Use:
                case ActionType.Harvest:
                case ActionType.Get:
                case ActionType.Build:
                case ActionType.Kill:
                case ActionType.Craft:
                case ActionType.SpendEnergy:
                case ActionType.Smelt:
                    // Each of these action types compares the statistic count recorded for that
                    // type and CompareId against Counter.
                    return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<StatisticModule>().GetStatisticCount(cond.ConditionType, cond.CompareId), cond.Counter);

                case ActionType.EventIslandCounter:
                    return ConfigUtils.CompareByType(cond.CompareType, GetAcitveIslandCount(), cond.Counter);

                // These types are accepted but always fail; any type not listed in the switch
                // throws instead.
                case ActionType.ItemBought:
                case ActionType.SessionCount:
                case ActionType.OfferShow:
                case ActionType.OpenRegion:
                case ActionType.None:
                case ActionType.Equip:
                    return false;

                default:
                    throw new Exception($"Condition Type {cond.ConditionType} is not valid!");
            }
        }

        public bool CheckTemporaryByType(Condition cond)
        {
            // Only LastIsland is evaluated; None returns false and any other value throws.
            if (cond.TemporaryTypes == TemporaryStats.None)
                return false;

            if (cond.TemporaryTypes == TemporaryStats.LastIsland)
                return SharedLogic.Get<StatisticModule>().GetTempStats(TemporaryStats.LastIsland, cond.CompareId);

            throw new Exception($"TemporaryTypes Condition Type {cond.TemporaryTypes} is not valid!");
        }
        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }
        protected override void AfterSetState()
        {
            // The island lookup is rebuilt from definitions on every state set.
            List<Island> islands = Definitions.GetAll<Island>();
            _islands = new Dictionary<string, Island>();

            foreach (Island island in islands)
            {
                _islands.Add(island.Id, island);
            }
            // The scene tables are built only once, on the first state set, and then kept across
            // later state loads and resets.
            if (_randomIslands == null)
            {
                _randomIslands = new List<string>();
                _islandNameToSceneName = new Dictionary<string, string>();
                var activeIslands = Definitions.GetAll<RandomIslandConfig>();
                var allIslands = Definitions.GetAll<Island>();
                foreach (var activeIslandConfig in activeIslands)
                {
                    // Maps each RandomIslandConfig's island ID to that island's SceneName, which
                    // IsSceneRandomIsland and DeactivateRandomIsland use.
                    var islandSceneName = allIslands.Find(c => c.Id == activeIslandConfig.IslandName).SceneName;
                    _randomIslands.Add(islandSceneName);
                    _islandNameToSceneName.Add(activeIslandConfig.IslandName, islandSceneName);
                }
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new RandomIslands
            {
                AllRandomIslands = new Dictionary<int, RandomGenIsland>(),
            };
        }
    }
}
