/*
 * Wandering state of the safety animal machine: Enter chooses a random navigable point within
 * _walkRadius, puts a temporary destination object there for the destination setter and clears the
 * fled flag. Execute feeds the animator a capped forward value from the path's actual velocity,
 * switches to Flee when the entity is flagged as fled or an enemy is found, and otherwise to Wait
 * on arrival or after stalling. Exit destroys the destination object.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalSafetyWalk : FSM.FSMState<SafetyInput, SafetyInput.States>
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

        public override SafetyInput.States StateID => SafetyInput.States.Walk;

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();
            _anim = _entity.GetAnimator();

            // Without a point the state hands over to Wait immediately.
            if (!_entity.GetRandomNavPoint(_walkRadius, out _navPoint))
            {
                _entity.ChangeState(SafetyInput.States.Wait);
                return;
            }

            _destTrans = new GameObject("DestTrans").transform;
            _destTrans.position = _navPoint;
            _entity.GetDestSetter().target = _destTrans;
            _entity.SetFleed(false);
            _waitingTime = 0;
        }

        public override void Execute()
        {
            // Actual velocity below _jammingMagnitude accumulates stall time; one faster frame
            // resets it.
            if (_entity.GetAIPath().velocity.magnitude < _jammingMagnitude)
            {
                _waitingTime += Time.deltaTime;
            }
            else
            {
                _waitingTime = 0;
            }
            
            Vector2 localSpeed2d = Vector2.zero;

            var localSpeed3d = _selfTrans.InverseTransformDirection(_entity.GetAIPath().velocity);
            localSpeed2d.x = localSpeed3d.x;
            localSpeed2d.y = localSpeed3d.z;
            // Clamping to ±0.5 keeps the forward value within half the ±1 range Flee uses.
            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(localSpeed2d.y, -0.5f, 0.5f));
            
            var dis = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
            // Flee is checked before arrival, so a threat wins even on the frame the point is
            // reached.
            if (_entity.GetFleed() || _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle))
            {
                _entity.ChangeState(SafetyInput.States.Flee);
                return;
            }
            if (dis < _stoppingDistance * _stoppingDistance || _waitingTime > _maxWaitingTime)
                _entity.ChangeState(SafetyInput.States.Wait);
        }

        public override void Exit()
        {
            UnityEngine.Object.Destroy(_destTrans.gameObject);
        }
    }
}
