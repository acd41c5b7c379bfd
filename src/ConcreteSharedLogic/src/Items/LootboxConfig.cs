/*
 * Plain data row bound by GooglePageRef to the SHOPLOOTBOX page; it holds public fields only and
 * has no logic.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("SHOPLOOTBOX")]
    public class LootboxConfig {
        public string Id;
        public int Counter;
        public string InappID;
        public string IconName;
        public int RerollCount;
        public int[] RerollCosts;
        public string ResID;
    }
}
