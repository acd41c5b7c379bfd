/*
 * Holds a serialized DebugState of three ids; the default state leaves them at zero, and GetInfo
 * passes the state to callers.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using global::SharedLogic.Core;

    public class DebugModule : ModuleBase<DebugState>
    {
        public DebugModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new DebugState();
        }

        public DebugState GetInfo()
        {
            return State;
        }
        
    }
}
