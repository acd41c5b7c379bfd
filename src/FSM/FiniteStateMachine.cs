/*
 * Keeps a registry of states keyed by StateID, a current state, a previous state and an optional
 * global state. States are bound to the owner when they are registered. ChangeState runs Exit on
 * the old state before Enter on the new one, and Update runs the global state's Execute before the
 * current state's.
 */
using System.Collections.Generic;

namespace FSM
{
    public class FiniteStateMachine<T, U>
    {
        private T _owner;
        private FSMState<T, U> _currentState;
        private FSMState<T, U> _previousState;
        private FSMState<T, U> _globalState;
        private Dictionary<U, FSMState<T, U>> _stateRef;

        public FiniteStateMachine(T owner)
        {
            _owner = owner;
            _stateRef = new Dictionary<U, FSMState<T, U>>();
        }
        /// <summary>
        /// Clears the three state slots but keeps the registry.
        /// </summary>
        public void Awake()
        {
            _currentState = null;
            _previousState = null;
            _globalState = null;
        }
        public void Update()
        {
            if (_globalState != null) _globalState.Execute();
            if (_currentState != null) _currentState.Execute();
        }

        public FSMState<T, U> GetCurrentState()
        {
            return _currentState;
        }

        public void ChangeState(FSMState<T, U> NewState)
        {
            // The outgoing state is saved first, so RevertToPreviousState swaps back; two reverts
            // in a row return to the starting state.
            _previousState = _currentState;

            if (_currentState != null)
            {
                _currentState.Exit();
            }


            _currentState = NewState;
            // Null is allowed and leaves no current state.
            if (_currentState != null)
            {
                _currentState.Enter();

            }
        }
        public void RevertToPreviousState()
        {
            if (_previousState != null)
                ChangeState(_previousState);
        }
        public void ChangeState(U stateID)
        {
            try
            {
                // The try also wraps Exit and Enter, so a KeyNotFoundException thrown inside them
                // produces this same message.
                FSMState<T, U> state = _stateRef[stateID];
                ChangeState(state);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new System.Exception("There is no State assiciated with that definition " + typeof(U));
            }
        }

        public FSMState<T, U> RegisterState(FSMState<T, U> state)
        {
            state.RegisterState(_owner);
            // Dictionary.Add throws when a second state has the same StateID.
            _stateRef.Add(state.StateID, state);

            return state;
        }

        public void UnregisterState(FSMState<T, U> state)
        {
            // A missing ID is ignored; a state removed while it is current stays current.
            _stateRef.Remove(state.StateID);
        }
    }
}
