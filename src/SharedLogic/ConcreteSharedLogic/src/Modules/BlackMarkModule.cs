/*
 * Module tracking the player's black mark count in a SafeByte, starting at 1 in a new default
 * state.
 */
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class BlackMarkModule : ModuleBase<BlackMarkModuleState>
    {
        public BlackMarkModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        public byte GetMarksAmount()
        {
            return State.AmountOfMarks.Value;
        }

        internal void AddMark(byte amount)
        {
            // Adds only while the total stays below 255, otherwise skips the whole addition; for
            // example 250 + 4 gives 254, while 250 + 5 is refused.
            if (State.AmountOfMarks.Value + amount < byte.MaxValue)
            {
                State.AmountOfMarks.Value += amount;
            }
        }
        internal bool SpendMarks(byte amount)
        {
            // Spends all or nothing and reports whether the marks were taken.
            if (State.AmountOfMarks.Value >= amount)
            {
                State.AmountOfMarks.Value -= amount;
                return true;
            }
            return false;
        }
        protected override void MakeDefaultStateProtected()
        {
            State = new()
            {
                AmountOfMarks = new(),
            };
            State.AmountOfMarks.Value = 1;
            
        }
    }
}
