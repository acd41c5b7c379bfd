/*
 * Builds quest definitions from three config tables (quests, their conditions, their entry
 * requirements) and keeps each quest's saved progress as a record in State.AllQuests, keyed by the
 * hash of its string id. After state is loaded, SetQuests rebuilds the definitions and adds a
 * record for any quest lacking one; FixNegativeConditionCountersDelta then repairs the start
 * counters. Progress is read from statistic counts. Taking a quest stores a start snapshot per
 * condition, and a condition is met once the current statistic sum minus that snapshot reaches the
 * condition's Counter. State changes go through SetQuestState, which pushes events and can pay the
 * reward at once through CollectReward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JM.LinqFaster;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using ActionType = SharedLogic.ConcreteSharedLogic.src.Modules.ActionType;
using Debug = UnityEngine.Debug;
using CompareType = ConfigUtils.CompareType;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Definitions in _allQuests and saved records in State.AllQuests are joined only through
    /// HashHelper.ComputeHash of the string id, so every lookup on saved state hashes the id again.
    /// </summary>
    public class QuestModule : ModuleBase<QuestContainer>
    {
        /// <summary>
        /// Static description of one quest built by SetQuests from config rows; it holds no
        /// progress, which lives in the matching QuestContainerObj.
        /// </summary>
        public class Quest
        {
            public string QuestId;
            public string QuestIconName;
            public string QuestKeyName;
            public string QuestDescriptionKey;
            public bool FromStart;
            public Dictionary<string, int> QuestRewardItem;
            public int QuestRewardExp;
            public int QuestRewardMoney;
            public List<RequireCond> Requires;
            /// <summary>
            /// Keys are 0, 1, 2… in the order this quest's condition rows appear in the config
            /// list. The same keys index StartCounters in saved state, so reordering condition rows
            /// changes which snapshot belongs to which condition.
            /// </summary>
            public Dictionary<int, QuestConditionObj> QuestConditions;
            public bool AutoReward;
            public string[] QuestDialogueStart;
            public string[] QuestDialogueEnd;
        }

        public class QuestConditionObj
        {
            public ActionType Type;
            public string ActionString;
            public string ConditionInfo;
            public string ConditionHelpInfo;
            public string[] ItemIds;
            public string IconName;
            /// <summary>
            /// Growth over the start snapshot needed to meet the condition; CheckQuestCompleted
            /// compares with &gt;=, so 0 is met as soon as the quest is taken.
            /// </summary>
            public int Counter;
        }

        public class RequireCond
        {
            public ActionType RequiresType;
            public CompareType CompareType;
            /// <summary>
            /// Parsed according to RequiresType in CheckRequiresByType: as an integer for energy,
            /// level and building id, or as a quest id for QuestComplete.
            /// </summary>
            public string Reqirement;
        }

        /// <summary>
        /// Raw config lists cached by SetQuests; CollectReward reads rewards from _allQuestConfigs
        /// rather than from the built Quest objects.
        /// </summary>
        private List<QuestConfig> _allQuestConfigs;
        private List<QuestConditionsConfig> _allConditionsConfigs;
        private List<QuestRequiresConfig> _allQuestRequiresConfigs;

        /// <summary>
        /// Null until AfterSetState runs SetQuests; GetQuestByID, GetActiveQuests and
        /// FixNegativeConditionCountersDelta index it without a null check.
        /// </summary>
        private List<Quest> _allQuests;
        private EnergyModule _energyModul;
        private BuildModule _buildModul;
        private ExperienceModule _expModul;
        private RaftTravelModule _travelModule;
        private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
        private StatisticModule _statsModule;

        /// <summary>
        /// StartCounter is handled by neither SetQuestState nor GetQuestState; passing it reaches
        /// their default branch and throws ArgumentOutOfRangeException.
        /// </summary>
        public enum QuestParameterType
        {
            IsCompleted,
            IsRewardTaken,
            IsTracked,
            IsTaken,
            IsSeen,
            StartCounter
        }


        public QuestModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            _energyModul = sharedLogic.Get<EnergyModule>();
            _buildModul = sharedLogic.Get<BuildModule>();
            _expModul = sharedLogic.Get<ExperienceModule>();
            _travelModule = sharedLogic.Get<RaftTravelModule>();
            _randomIslandsGeneratorModule = sharedLogic.Get<RandomIslandsGeneratorModule>();
            _statsModule = sharedLogic.Get<StatisticModule>();
        }

        protected override void AfterSetState()
        {
            SetQuests();

            // Must follow SetQuests, because it walks _allQuests and the records SetQuests has
            // just added.
            FixNegativeConditionCountersDelta();
        }

        [SharedLogicCommand]
        private void AddQuest(Quest quest) //add quest data
        {
            // Only the hash is stored, not the string id.
            var id = HashHelper.ComputeHash(quest.QuestId);

            var container = new QuestContainerObj
            {
                QuestId = id,
                IsRewardTaken = false,
                IsCompleted = false,
                IsTracked = false,
                StartCounters = new Dictionary<int, int>()
            };

            State.AllQuests.Add(container);
        }

        /// <summary>
        /// Linear scan over the definitions by string id; returns null when none matches.
        /// </summary>
        internal Quest GetQuestByID(string questId)
        {
            for (int i = 0; i != _allQuests.Count; i++)
            {
                if (_allQuests[i].QuestId == questId)
                {
                    return _allQuests[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The record is found with FirstF on the hashed id, so the quest must already have one.
        /// IsCompleted and IsTaken call their reporting hooks, and IsRewardTaken and IsTaken push
        /// their own events, only on a false-to-true change. Every call that gets past the switch
        /// then pushes a ParameterQuestUpdatedEvent, whether or not the value changed.
        /// </summary>
        [SharedLogicCommand]
        public void SetQuestState(QuestParameterType type, string questId, bool state = false)
        {
            var questiIdHash = HashHelper.ComputeHash(questId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);

            switch (type)
            {
                case QuestParameterType.IsCompleted:

                    var questConfig = GetQuestByID(questId);
                    // Checked before the assignment below, so OnQuestDone fires once per
                    // transition to completed.
                    if (state && questObj.IsCompleted == false)
                    {
                        Anal.AnalManager.OnQuestDone(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    }


                    questObj.IsCompleted = state;
                    // AutoReward quests are paid immediately; CollectReward then sets
                    // IsRewardTaken and clears tracking itself. Otherwise tracking is cleared on
                    // every other quest, leaving only this one possibly tracked.
                    if (state && questConfig.AutoReward)
                    {
                        CollectReward(questId);
                    }
                    else if (state && !questConfig.AutoReward)
                    {
                        for (int i = 0; i < State.AllQuests.Count; i++)
                        {
                            var obj = State.AllQuests[i];
                            if (obj.QuestId != questiIdHash)
                                obj.IsTracked = false;
                        }
                    }
                    break;
                case QuestParameterType.IsRewardTaken:
                    var questConfigRT = GetQuestByID(questId);
                    if (state && questObj.IsRewardTaken == false)
                    {
                        SharedLogic.EventManager.PushEvent(new QuestRewardTakenEvent(questConfigRT));
                    }

                    questObj.IsRewardTaken = state;
                    // The recursive call clears tracking across all records and pushes its own
                    // IsTracked update event before this call's IsRewardTaken event.
                    if (questObj.IsTracked && state)
                        SetQuestState(QuestParameterType.IsTracked, questId, false);
                    break;
                case QuestParameterType.IsTracked:
                    // Clearing every record first keeps at most one quest tracked. Calling with
                    // false leaves none tracked.
                    for (int i = 0; i < State.AllQuests.Count; i++)
                    {
                        State.AllQuests[i].IsTracked = false;
                    }

                    questObj.IsTracked = state;
                    break;
                case QuestParameterType.IsTaken:

                    var questConfigT = GetQuestByID(questId);
                    // Both edge checks here test IsTaken before it is assigned below, so the event
                    // and OnQuestTaken fire once per transition to taken.
                    if (state && questObj.IsTaken == false)
                    {
                        SharedLogic.EventManager.PushEvent(new QuestTakedEvent(questConfigT));
                    }

                    if (questObj.IsTaken == false && state == true)
                    {
                        Anal.AnalManager.OnQuestTaken(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    }

                    questObj.IsTaken = state;
                    break;
                case QuestParameterType.IsSeen:
                    questObj.IsSeen = state;

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            OnQuestStateUpdated(type, questId, state);
        }

        private void OnQuestStateUpdated(QuestParameterType type, string questId, bool value)
        {
            if (type == QuestParameterType.IsTaken)
                Debug.Log("OnQuestStateUpdated dfjhdaskghfdsghkljdashgdfjsg");

            SharedLogic.EventManager.PushEvent(new ParameterQuestUpdatedEvent(type, questId, value));
        }


        /// <summary>
        /// Read-only counterpart of SetQuestState; it uses the same hashed lookup and the same set
        /// of handled parameters.
        /// </summary>
        public bool GetQuestState(QuestParameterType type, string questId)
        {
            var questiIdHash = HashHelper.ComputeHash(questId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);

            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    return questObj.IsCompleted;
                case QuestParameterType.IsRewardTaken:
                    return questObj.IsRewardTaken;
                case QuestParameterType.IsTracked:
                    return questObj.IsTracked;
                case QuestParameterType.IsTaken:
                    return questObj.IsTaken;
                case QuestParameterType.IsSeen:
                    return questObj.IsSeen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public int GetQuestStartCounters(string questId, int conditionId)
        {
            var questiIdHash = HashHelper.ComputeHash(questId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);

            // Dictionary indexer, so a condition with no snapshot yet throws KeyNotFoundException;
            // TakeQuest and CheckCondition create these entries.
            return questObj.StartCounters[conditionId];
        }

        /// <summary>
        /// Example: Counter 5 with a snapshot of 8. A current sum of 12 gives 4 and is not met; 13
        /// gives 5 and is met. The quest is marked completed only when every condition is met, and
        /// a quest with no conditions qualifies immediately.
        /// </summary>
        public bool CheckQuestCompleted(Quest quest)
        {
            int completedConditionsCount = 0;

            foreach (var pair in quest.QuestConditions)
            {
                if (ComputeQuestStatisticConditionCounter(pair.Value) -
                    GetQuestStartCounters(quest.QuestId, pair.Key) >= pair.Value.Counter)
                {
                    completedConditionsCount++;
                }
            }

            if (completedConditionsCount != quest.QuestConditions.Count)
                return false;

            SetQuestState(QuestParameterType.IsCompleted, quest.QuestId, true);
            return true;
        }

        /// <summary>
        /// Reading the list has side effects. Each quest that qualifies goes through TakeQuest,
        /// which marks it taken and snapshots its counters on the first pass. Quests whose reward
        /// is taken are skipped. A taken quest stays active even if its requirements stop holding,
        /// and a quest with no requirements is active at once.
        /// </summary>
        public List<Quest> GetActiveQuests()
        {
            var _activeQuests = new List<Quest>();

            foreach (var quest in _allQuests)
            {
                if (GetQuestState(QuestParameterType.IsRewardTaken, quest.QuestId))
                    continue;
                int completeCondCount = 0;
                foreach (var cond in quest.Requires)
                {
                    completeCondCount += CheckRequiresByType(cond.RequiresType, cond.CompareType, cond.Reqirement)
                        ? 1
                        : 0;
                }

                if (completeCondCount == quest.Requires.Count || GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
                {
                    _activeQuests.Add(quest);
                    TakeQuest(quest);
                }
            }

            return _activeQuests;
        }

        /// <summary>
        /// The first tracked record wins. It is mapped back to a definition by hashing each
        /// definition's id. Returns null when either list is not loaded or nothing is tracked.
        /// </summary>
        public Quest GetTrackedQuest()
        {
            if (State.AllQuests == null)
                return null;

            QuestContainerObj container = null;

            for (int i = 0; i < State.AllQuests.Count; i++)
            {
                var c = State.AllQuests[i];

                if (c.IsTracked)
                {
                    container = c;
                    break;
                }
            }

            if (container == null)
                return null;

            if (_allQuests == null)
            {
                return null;
            }

            for (int i = 0; i < _allQuests.Count; i++)
            {
                var quest = _allQuests[i];

                if (HashHelper.ComputeHash(quest.QuestId) == container.QuestId)
                {
                    return quest;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites only a key that already exists and ignores any other key.
        /// </summary>
        void ModifyQuestStartCounters(string questId, int conditionId, int counter)
        {
            var questiIdHash = HashHelper.ComputeHash(questId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            var sConds = questObj.StartCounters;

            if (sConds.ContainsKey(conditionId))
            {
                sConds[conditionId] = counter;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the condition already has a snapshot;
        /// TakeQuest's IsTaken guard keeps it to one call per condition.
        /// </summary>
        private void SetQuestStartCounters(string questId, int conditionId, int counter)
        {
            var questiIdHash = HashHelper.ComputeHash(questId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            var startConds = questObj.StartCounters;

            startConds.Add(conditionId, counter);
        }

        /// <summary>
        /// The snapshot rule decides what counts as progress. With FromStart, the snapshot is the
        /// current statistic sum, so only later activity counts. Otherwise the snapshot is 0, so
        /// the whole existing count counts. Example: Counter 3 with the statistic already at 10
        /// needs 13 under FromStart, but is already met without it. IsTaken is set before the
        /// snapshots are written.
        /// </summary>
        public void TakeQuest(Quest quest)
        {
            if (GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
                return;

            SetQuestState(QuestParameterType.IsTaken, quest.QuestId, true);

            if (quest.FromStart)
            {
                foreach (var cond in quest.QuestConditions)
                {
                    int counterSum = 0;
                    foreach (var itemId in cond.Value.ItemIds)
                    {
                        counterSum += _statsModule.GetStatisticCount(cond.Value.Type, itemId);
                    }

                    SetQuestStartCounters(quest.QuestId, cond.Key, counterSum);
                }
            }
            else
            {
                foreach (var cond in quest.QuestConditions)
                {
                    SetQuestStartCounters(quest.QuestId, cond.Key, 0);
                }
            }
        }

        /// <summary>
        /// int.Parse throws FormatException on a non-numeric requirement. Buildings ignores
        /// compareType and passes if any built container has that id. OpenRegion and SessionCount
        /// always fail, so quests requiring them appear in GetActiveQuests only once already taken.
        /// QuestComplete passes only once the named quest's reward has been taken, and gives false
        /// for an unknown id.
        /// </summary>
        private bool CheckRequiresByType(ActionType conditionType, CompareType compareType, string counter)
        {
            switch (conditionType)
            {
                case ActionType.PlayerEnergy:
                    int energyCounter = int.Parse(counter);
                    return ConfigUtils.CompareByType(compareType, _energyModul.GetCurrentEnergy(), energyCounter);
                case ActionType.Buildings:

                    int buildingId = int.Parse(counter);

                    return (_buildModul.GetContainers().AnyF(x => x.BuildID == buildingId));
                case ActionType.PlayerLevel:
                    int levelToReachCounter = int.Parse(counter);
                    return ConfigUtils.CompareByType(compareType, _expModul.GetLvl(), levelToReachCounter);
                case ActionType.OpenRegion:
                {
                    return false;
                }
                case ActionType.SessionCount:
                    return false;
                case ActionType.QuestComplete:
                {
                    var questiIdHash = HashHelper.ComputeHash(counter);
                    
                    var state = State.AllQuests
                        .FirstOrDefaultF(x => x.QuestId == questiIdHash)?.IsRewardTaken;

                    return state.HasValue && state.Value;
                }
                default:
                    throw new Exception("Condition Type is not valid!");
            }
        }

        /// <summary>
        /// Condition and requirement rows are matched to each quest by string QuestId, with a full
        /// scan of both lists per quest. Enum.Parse throws ArgumentException on a type name it does
        /// not know. Saved records whose quest no longer exists in config are left in place and
        /// never read by id.
        /// </summary>
        private void SetQuests()
        {
            _allQuestConfigs = Definitions.GetAll<QuestConfig>();
            _allConditionsConfigs = Definitions.GetAll<QuestConditionsConfig>();
            _allQuestRequiresConfigs = Definitions.GetAll<QuestRequiresConfig>();
            _allQuests = new List<Quest>();
            foreach (var questConfig in _allQuestConfigs)
            {
                var quest = new Quest
                {
                    QuestId = questConfig.Id,
                    QuestIconName = questConfig.QuestIconName,
                    QuestKeyName = questConfig.GetNameKey(),
                    QuestDescriptionKey = questConfig.GetDescriptionKey(),
                    FromStart = questConfig.FromStart,
                    AutoReward = questConfig.AutoReward,
                };

                var counter = 0;
                quest.QuestConditions = new Dictionary<int, QuestConditionObj>();
                foreach (var questCondition in _allConditionsConfigs)
                {
                    if (questCondition.QuestId != questConfig.Id)
                        continue;
                    var qCond = new QuestConditionObj
                    {
                        Type = (ActionType)Enum.Parse(typeof(ActionType), questCondition.ActionType),
                        ActionString = questCondition.ActionString,
                        ConditionHelpInfo = questCondition.ConditionHelpInfo,
                        ConditionInfo = questCondition.ConditionInfo,
                        ItemIds = questCondition.ItemIds,
                        Counter = questCondition.Counter,
                        IconName = questCondition.IconId
                    };
                    quest.QuestConditions.Add(counter, qCond);
                    counter++;
                }


                quest.Requires = new List<RequireCond>();
                foreach (var questRequire in _allQuestRequiresConfigs)
                {
                    if (questRequire.QuestId != questConfig.Id)
                        continue;
                    var questReq = new RequireCond
                    {
                        RequiresType = (ActionType)Enum.Parse(typeof(ActionType), questRequire.QuestRequiresType),
                        CompareType = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType),
                            questRequire.CompareType),
                        Reqirement = questRequire.Requirement
                    };

                    quest.Requires.Add(questReq);
                }

                quest.QuestRewardExp = questConfig.QuestRewardExp;
                quest.QuestRewardMoney = questConfig.QuestRewardMoney;
                quest.QuestRewardItem = questConfig.QuestRewardItem;
                quest.QuestDialogueStart = questConfig.QuestDialogueStart;
                quest.QuestDialogueEnd = questConfig.QuestDialogueEnd;

                _allQuests.Add(quest);
                var questiIdHash = HashHelper.ComputeHash(quest.QuestId);
                // A record is added only when missing, so saved progress survives a reload.
                if (!State.AllQuests.Exists((x => x.QuestId == questiIdHash)))
                    AddQuest(quest);
            }
        }

        /// <summary>
        /// For each taken quest, every condition first gets a snapshot if it lacks one
        /// (CheckCondition), for example a condition added to config after the quest was taken.
        /// Then any snapshot above the current sum is lowered to it. Example: snapshot 20 and
        /// current sum 15 give -5, so the snapshot becomes 15 and progress reads 0.
        /// </summary>
        private void FixNegativeConditionCountersDelta()
        {
            for (int i = 0; i != _allQuests.Count; i++)
            {
                var quest = _allQuests[i];
                var questiIdHash = HashHelper.ComputeHash(quest.QuestId);

                if (State.AllQuests.AnyF(x => x.QuestId == questiIdHash) &&
                    GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
                {
                    foreach (var cond in quest.QuestConditions)
                    {
                        var condCounter = ComputeQuestStatisticConditionCounter(cond.Value);
                        CheckCondition(quest, cond); //if conditions wasnt checked, check it

                        var startCounter = GetQuestStartCounters(quest.QuestId, cond.Key);
                        if (condCounter - startCounter < 0)
                        {
                            //fix counter
                            ModifyQuestStartCounters(quest.QuestId, cond.Key, condCounter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same snapshot rule as TakeQuest, but writes through the indexer and returns
        /// early for a condition that already has one, so existing snapshots are never replaced
        /// here.
        /// </summary>
        void CheckCondition(Quest quest, KeyValuePair<int, QuestConditionObj> cond)
        {
            var questiIdHash = HashHelper.ComputeHash(quest.QuestId);
            var questObj = State.AllQuests.FirstF(x => x.QuestId == questiIdHash);
            var container = questObj.StartCounters;

            if (container.ContainsKey(cond.Key))
                return;

            if (quest.FromStart)
            {
                int counterSum = 0;
                foreach (var itemId in cond.Value.ItemIds)
                {
                    counterSum += _statsModule.GetStatisticCount(cond.Value.Type, itemId);
                }

                container[cond.Key] = counterSum;
            }
            else
                container[cond.Key] = 0;
        }

        /// <summary>
        /// Sums one statistic type over all of the condition's item ids; an empty ItemIds array
        /// yields 0.
        /// </summary>
        private int ComputeQuestStatisticConditionCounter(QuestConditionObj condition)
        {
            int counter = 0;
            foreach (var itemId in condition.ItemIds)
            {
                counter += _statsModule.GetStatisticCount(condition.Type, itemId);
            }

            return counter;
        }

        /// <summary>
        /// Starts with an empty record list; SetQuests fills it when state is set.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new QuestContainer()
            {
                AllQuests = new List<QuestContainerObj>()
            };
        }

        /// <summary>
        /// Returns with a warning unless the quest is completed; it does not itself check
        /// IsRewardTaken. FirstF looks up the raw config by string id.
        /// </summary>
        public void CollectReward(string questQuestId)
        {
            var quest = _allQuestConfigs.FirstF(c => c.Id == questQuestId);

            if (!GetQuestState(QuestParameterType.IsCompleted, questQuestId))
            {
                UnityEngine.Debug.LogWarning($"Try to get reawt from not completed quest");
                return;
            }

            foreach (var item in quest.QuestRewardItem)
            {
                var requiredAmount = item.Value;


                var itemCount = SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add(item.Key, item.Value);

                // Whatever inventory Add reports below the requested amount goes to mail. The last
                // argument is 30 × 24 × 60 × 60 = 2,592,000, the number of seconds in 30 days.
                if (itemCount < requiredAmount)
                {
                    SharedLogic.Get<MailStorageModule>()
                        .AddItem(item.Key, requiredAmount - itemCount, quest.Id, false, 30L * 24 * 60 * 60);
                }
            }

            SharedLogic.Get<ExperienceModule>()
                .AddExp(quest.QuestRewardExp);

            SharedLogic.Get<MoneyModule>().AddMoney((uint)quest.QuestRewardMoney);

            // Sets IsRewardTaken before clearing tracking. The IsRewardTaken branch also clears
            // tracking, but only when the quest was tracked; the second call pushes its update
            // event unconditionally.
            SetQuestState(QuestParameterType.IsRewardTaken, questQuestId, true);
            SetQuestState(QuestParameterType.IsTracked, questQuestId, false);
        }
    }
}
