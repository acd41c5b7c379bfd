/*
 * Base for states of FiniteStateMachine: it holds the owner set by RegisterState, exposes its
 * registry key, and offers empty Enter, Execute and Exit hooks to override.
 */
namespace FSM
{
    public abstract class FSMState<T, U>
    {
        protected T _entity;
        public abstract U StateID { get; }
        public void RegisterState(T entity)
        {
            _entity = entity;
        }

        public virtual void Enter()
        {

        }
        public virtual void Execute()
        {

        }
        public virtual void Exit()
        {

        }
    }

}
