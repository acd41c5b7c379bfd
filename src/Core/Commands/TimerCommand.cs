/*
 * A command that undoes itself after a set time. Subclasses call Init with the duration; Execute
 * resets the timer and starts counting in Update, and once the elapsed time reaches the duration,
 * Undo stops the count. Disabling the component through UpdateEnableState pauses the timer,
 * because Update stops running.
 */
using UnityEngine;

namespace Core.Commands
{
    public abstract class TimerCommand : MonoCommand
    {
        protected float _executeTime;
        protected float _timer;
        protected bool _inExecution;

        protected void Init(float executeTime)
        {
            _executeTime = executeTime;
        }

        protected void TimerUpdate()
        {
            if (_inExecution)
            {
                _timer += Time.deltaTime;
                // Because the check is >=, a duration of zero undoes on the first Update after
                // Execute.
                if (_timer >= _executeTime)
                    Undo();
            }
        }

        protected void SetExecutionState(bool inExecution)
        {
            _inExecution = inExecution;
        }

        private void Update()
        {
            TimerUpdate();
        }

        protected void ResetTimer()
        {
            _timer = 0;
        }

        public override void Execute()
        {
            SetExecutionState(true);

            ResetTimer();
        }

        public override void Undo()
        {
            SetExecutionState(false);
        }

        public void UpdateEnableState(bool isEnabled)
        {
            enabled = isEnabled;
        }
    }
}
