/*
 * Data row bound to the QUESTS page. Through Localizable, its Id also yields the name and
 * description keys.
 */
using System.Collections.Generic;
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("QUESTS")]
    public class QuestConfig : Localizable {
        public bool FromStart;
        public string QuestIconName;
        /// <summary>
        /// NewIfEmpty is applied so that an empty cell can yield an empty dictionary.
        /// </summary>
        [NewIfEmpty] public Dictionary<string, int> QuestRewardItem;
        public int QuestRewardExp;
        public int QuestRewardMoney;
        public bool AutoReward;
        public string[] QuestDialogueStart;
        public string[] QuestDialogueEnd;
    }
}
