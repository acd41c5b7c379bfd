/*
 * Idle state of the unsafety animal machine: Enter records the start time, stops path movement and
 * clears the aggressive flag; Execute eases the forward animation value to zero, goes to Attack
 * when the entity is aggressive or finds an enemy, and after _waitingTime seconds goes to Walk;
 * Exit re-enables movement.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalUnsafetyWait : FSM.FSMState<UnSafetyInput, UnSafetyInput.States>
    {
        [SerializeField] private float _maxCatchRadius = 10f;
        [SerializeField] private float _minCatchRadius = 3f;
        [SerializeField] private float _FOVAngle = 60f;

        [SerializeField] private float _stopSpeed = 7f;
        [SerializeField] private float _waitingTime = 20;
        
        private float _timer;

        private Animator _anim;

        public override UnSafetyInput.States StateID => UnSafetyInput.States.Wait;

        public override void Enter()
        {
            _timer = Time.time;
            _anim = _entity.GetAnimator();

            _entity.GetAIPath().canMove = false;
            _entity.SetAgressive(false);
        }

        public override void Execute()
        {
            _anim.SetFloat(AnimatorHashes.Vert, 0, 1f / _stopSpeed, Time.deltaTime);

            // Enter cleared the flag, so this fires only if it is set again afterwards; both
            // attack checks come before the timeout.
            if (_entity.GetIsAgressive())
            {
                _entity.ChangeState(UnSafetyInput.States.Attack);
                return;
            }
            
            if (_entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle))
            {
                _entity.ChangeState(UnSafetyInput.States.Attack);
                return;
            }

            if (_waitingTime < Time.time - _timer)
            {
                _entity.ChangeState(UnSafetyInput.States.Walk);
            }
        }

        public override void Exit()
        {
            _entity.GetAIPath().canMove = true; 
        }
    }
}
