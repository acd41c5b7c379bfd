/*
 * Event payloads for quests: one carries the quest whose reward was taken, the other a quest
 * parameter type, a quest ID and a boolean state. Each value is set only in its constructor,
 * because the property setters are private.
 */
using JetBrains.Annotations;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
// ReSharper disable InconsistentNaming

namespace ConcreteSharedLogic.Modules
{
    public struct QuestRewardTakenEvent
    {
        public QuestModule.Quest Quest { get; private set; }

        public QuestRewardTakenEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }
    }

    public struct ParameterQuestUpdatedEvent
    {
        public QuestModule.QuestParameterType QuestParameterType { get; private set; }
        public string QuestID { get; private set; }
        public bool StateValue { get; private set; }

        public ParameterQuestUpdatedEvent(QuestModule.QuestParameterType questParameterType, string questID, bool stateValue)
        {
            QuestParameterType = questParameterType;
            QuestID = questID;
            StateValue = stateValue;
        }
    }
}
