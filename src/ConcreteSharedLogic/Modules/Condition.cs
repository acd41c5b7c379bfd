/*
 * Plain data record for a condition: an action type, a compare type, a temporary-stats selector, a
 * counter and a compare id.
 */
using static ConfigUtils;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    public class Condition
    {
        public ActionType ConditionType;
        public CompareType CompareType;
        public TemporaryStats TemporaryTypes;
        public int Counter;
        public string CompareId;
    }
}
