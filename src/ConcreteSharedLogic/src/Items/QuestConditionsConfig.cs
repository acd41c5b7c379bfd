/*
 * Plain data row bound by GooglePageRef to the QUESTCONDITIONS page. It links to a quest through
 * QuestId and holds fields only.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("QUESTCONDITIONS")]
    public class QuestConditionsConfig {
        public string QuestId;
        public string ActionString;
        public string ActionType;
        public string[] ItemIds;
        public string IconId;
        public int Counter;
        public string ConditionInfo;
        public string ConditionHelpInfo;
    }
}
