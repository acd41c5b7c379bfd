/*
 * One TRADER page row: a trade id with MinLevel and MaxLevel bounds, its reward id and
 * description.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("TRADER")]
    public class TradeConfig
    {
        public string TradeId;

        public int MinLevel;

        public int MaxLevel;

        public string RewardID;

        public string Description;

    }
}
