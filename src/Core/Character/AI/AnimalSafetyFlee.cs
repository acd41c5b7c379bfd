/*
 * Flee state of the safety animal machine: Enter picks a random navigable point within _runRadius,
 * places a temporary destination object there for the destination setter and marks the entity as
 * fled. Execute drives the animator's forward value from the path's desired velocity and hands
 * control to Wait once the animal arrives or has barely moved for too long. Exit destroys the
 * temporary destination.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalSafetyFlee: FSM.FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private float _runRadius = 50f;
        [SerializeField] private float _stoppingDistance = 1f;
        [SerializeField] private float _maxWaitingTime = 1f;

        private Vector3 _navPoint;
        private Transform _selfTrans;
        private Animator _anim;
        private Transform _destTrans;
        private float _waitingTime;

        public override SafetyInput.States StateID => SafetyInput.States.Flee;

        public override void Enter()
        {
            _waitingTime = 0;
            _selfTrans = _entity.GetSelfTransform();
            _anim = _entity.GetAnimator();
            // With no point found, control passes to Wait before any destination object exists,
            // which is why Exit checks for null.
            if(!_entity.GetRandomNavPoint(_runRadius,out _navPoint))
            {
                _entity.ChangeState(SafetyInput.States.Wait);
                return;
            }

            _destTrans = new GameObject("DestTrans").transform;
            _destTrans.position = _navPoint;
            _entity.GetDestSetter().target = _destTrans;
            _entity.SetFleed(true);
        }

        public override void Execute()
        {
            // Desired speed under 1 counts as stalled; any faster frame resets the timer, so only
            // continuous stalling beyond _maxWaitingTime ends the flight.
            if (_entity.GetAIPath().desiredVelocity.magnitude < 1)
            {
                _waitingTime += Time.deltaTime;
            }
            else
            {
                _waitingTime = 0;
            }
            
            
            Vector2 localSpeed2d = Vector2.zero;

            var localSpeed3d = _selfTrans.InverseTransformDirection(_entity.GetAIPath().desiredVelocity);
            localSpeed2d.x = localSpeed3d.x;
            localSpeed2d.y = localSpeed3d.z;
            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(localSpeed2d.y, -1, 1));
            
            var dis = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
            if (dis < _stoppingDistance * _stoppingDistance || _waitingTime > _maxWaitingTime)
                _entity.ChangeState(SafetyInput.States.Wait);
        }

        public override void Exit()
        {
            if(_destTrans != null)
                UnityEngine.Object.Destroy(_destTrans.gameObject);
        }
    }
}
