/*
 * Quest-completed notification that carries the quest and a title localization key instead of text
 * or an icon, so the base gets null for both.
 */
using ConcreteSharedLogic.Modules;

namespace UI
{
    public class NotifSettingsHIDQuest : NotifSettings
    {
        public QuestModule.Quest Quest { get; private set; }
        public string TitleLocalizationKey { get; private set; }

        public NotifSettingsHIDQuest(QuestModule.Quest quest, string titleLocalizationKey) : base(null, null, NotifType.QuestCompleted)
        {
            Quest = quest;
            TitleLocalizationKey = titleLocalizationKey;
        }
    }
}
