/*
 * Idle state of the safety animal machine: Enter records the start time, stops path movement and
 * clears the fled flag; Execute eases the forward animation value to zero and moves to Flee, or to
 * Walk after _waitingTime seconds; Exit re-enables movement.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalSafetyWait : FSM.FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private float _maxCatchRadius = 10f;
        [SerializeField] private float _minCatchRadius = 3f;
        [SerializeField] private float _FOVAngle = 60f;

        [SerializeField] private float  _stopSpeed = 7f;
        [SerializeField] private float  _waitingTime = 20;
        
        private float _timer;

        private Animator _anim;

        public override SafetyInput.States StateID => SafetyInput.States.Wait;

        public override void Enter()
        {
            _timer = Time.time;
            _anim = _entity.GetAnimator();
            _entity.GetAIPath().canMove = false;
            _entity.SetFleed(false);
        }

        public override void Execute()
        {
            // Damp time is 1/_stopSpeed, so 7 gives about 0.14 seconds.
            _anim.SetFloat(AnimatorHashes.Vert, 0, 1f / _stopSpeed, Time.deltaTime);

            // Enter cleared the fled flag, so it is true here only if set again after entry; this
            // check runs before the timeout.
            if (_entity.GetFleed() || _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle))
            {
                _entity.ChangeState(SafetyInput.States.Flee);
                return;
            }

            if (_waitingTime < Time.time - _timer)
            {
                _entity.ChangeState(SafetyInput.States.Walk);
            }
        }

        public override void Exit()
        {
            _entity.GetAIPath().canMove = true; 
        }
    }
}
