/*
 * Attack state of the unsafety animal machine: Enter marks the entity aggressive and creates a
 * destination object at the target for the destination setter. Each Execute moves that object onto
 * the target, lets the path move only outside _stoppingDistance, sets the animator's attack flag
 * within _attackDistance when the entity's Damageable allows damage, and turns the animal in place
 * while stopped. The state never changes state itself; Exit destroys the destination object.
 */
using System;
using UnityEngine;
using FSM;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalUnsafetyAttack : FSMState<UnSafetyInput, UnSafetyInput.States>
    {
        [SerializeField] private float _attackDistance = 4f;
        [SerializeField] private float _stoppingDistance = 3f;

        private Vector3 _navPoint;
        private Transform _selfTrans;
        private Animator _anim;
        private Transform _destTrans;

        public override UnSafetyInput.States StateID => UnSafetyInput.States.Attack;

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _anim = _entity.GetAnimator();
            _entity.SetAgressive(true);
            _destTrans = new GameObject("DestTrans").transform;
            _navPoint = _entity.GetTargetTransform().position;
            _destTrans.position = _navPoint;
            _entity.GetDestSetter().target = _destTrans;
        }

        public override void Execute()
        {
            Vector2 localSpeed2d = Vector2.zero;

            var localSpeed3d =  _selfTrans.InverseTransformDirection(_entity.GetAIPath().desiredVelocity);
            localSpeed2d.x = localSpeed3d.x;
            localSpeed2d.y = localSpeed3d.z;
            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(localSpeed2d.y, -1, 1));
            _navPoint = _entity.GetTargetTransform().position;
            _destTrans.position = _navPoint;

            var dis = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
            // Squared comparisons: with defaults the animal halts inside 3 units (9) and may
            // attack inside 4 units (16), so it can attack while stopped.
            _entity.GetAIPath().canMove = dis > _stoppingDistance * _stoppingDistance;
            _anim.SetBool(AnimatorHashes.isAttack, dis <= _attackDistance * _attackDistance && _entity.Damageable.CanBeDamaged());
            
            if (!_entity.GetAIPath().canMove)
            {
                // LookAt only reads the wanted yaw; pitch and roll come back from the saved angles
                // and yaw is eased by deltaTime times rotationSpeed.
                var currentRotation = _selfTrans.eulerAngles;
                _selfTrans.LookAt(_navPoint);
                var currentY = currentRotation.y;
                var needY = _selfTrans.eulerAngles.y;
                currentRotation.y =
                    Mathf.LerpAngle(currentY, needY, Time.deltaTime * _entity.GetAIPath().rotationSpeed);
                _selfTrans.eulerAngles = currentRotation;
            }
        }

        public override void Exit()
        {
            UnityEngine.Object.Destroy(_destTrans.gameObject);
        }
    }
}
