/*
 * Wandering state of the unsafety animal machine: Enter picks a random navigable point within
 * _walkRadius, places a temporary destination object there and clears the aggressive flag. Execute
 * drives a capped forward animation value from the path's desired velocity, switches to Attack
 * when the entity is aggressive or an enemy is found, and otherwise to Wait on arrival or after
 * stalling. Exit destroys the destination object.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalUnsafetyWalk : FSM.FSMState<UnSafetyInput, UnSafetyInput.States>
    {
        [SerializeField] private float _walkRadius = 5f;
        [SerializeField] private float _stoppingDistance = 1f;
        [SerializeField] private float _maxCatchRadius = 10f;
        [SerializeField] private float _minCatchRadius = 3f;
        [SerializeField] private float _FOVAngle = 60f;
        [SerializeField] private float _maxWaitingTime = 1;
        [SerializeField] private float _jammingMagnitude = 1;

        private Vector3 _navPoint;
        private Transform _selfTrans;
        private Transform _targetTrans;
        private Animator _anim;
        private Transform _destTrans;
        private float _waitingTime;

        public override UnSafetyInput.States StateID => UnSafetyInput.States.Walk;

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();
            _anim = _entity.GetAnimator();

            // Without a point, control goes to Wait before any destination object is made.
            if (!_entity.GetRandomNavPoint(_walkRadius, out _navPoint))
            {
                _entity.ChangeState(UnSafetyInput.States.Wait);
                return;
            }

            _destTrans = new GameObject("DestTrans").transform;
            _destTrans.position = _navPoint;
            _entity.GetDestSetter().target = _destTrans;
            _entity.SetAgressive(false);
             _waitingTime = 0;
        }

        public override void Execute()
        {
            // Desired speed below _jammingMagnitude adds to the stall timer; one faster frame
            // resets it, so only continuous stalling longer than _maxWaitingTime ends the walk.
            if (_entity.GetAIPath().desiredVelocity.magnitude < _jammingMagnitude)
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
            // Forward value is clamped to ±0.5, half the range the attack state uses.
            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(localSpeed2d.y, -0.5f, 0.5f));
            
            var dis = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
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
            if (dis < _stoppingDistance * _stoppingDistance || _waitingTime > _maxWaitingTime)
                _entity.ChangeState(UnSafetyInput.States.Wait);
        }

        public override void Exit()
        {
            if (_destTrans != null)
                UnityEngine.Object.Destroy(_destTrans.gameObject);
            // Clearing the field means a later Exit after a failed Enter finds null instead of an
            // already destroyed object.
            _destTrans = null;
        }
    }
}
