/*
 * One row of the DAILYBONUS page: a day number and its reward amounts keyed by id.
 */
using ExportLib;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("DAILYBONUS")]
    public class DailyRewardConfig
    {
        public int Day;

        public Dictionary<string, int> Reward;
    }
}
