/*
 * Plain data row bound to the QUESTREQUIRES page, linked to a quest by QuestId.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("QUESTREQUIRES")]
    public class QuestRequiresConfig {
        public string QuestId;
        public string QuestRequiresType;
        public string CompareType;
        public string Requirement;
    }
}
