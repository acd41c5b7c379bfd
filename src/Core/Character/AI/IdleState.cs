/*
 * Idle state for HumanoidInput: the mob follows AIPath's desired velocity in its own move style
 * while easing its look target forward, and it leaves after a timeout or on detecting the player.
 */
using FSM;
using GALMEZA;

using System;

using UnityEngine;
using UnityEngine.UI;
using static Core.Character.FirstPersonHands.FirstPersonControl;
namespace Core.Character.AI
{
    [Serializable]
    public class IdleState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        // state definition
        public override HumanoidInput.States StateID { get { return HumanoidInput.States.Idle; } }

        // movement
        [SerializeField]
        private Vector3 _lookAtOffset = Vector3.up;
        [SerializeField]
        private float _maxCatchRadius = 12.0f;
        [SerializeField]
        private float _minCatchRadius = 0.5f;
        [SerializeField]
        private float _FOVAngle = 45f;

        [SerializeField]
        private float _waitingTime = 20f;

        [SerializeField]
        private MoveStyle _moveStyle = MoveStyle.Walk;


        private Transform _selfTrans;
        private Transform _targetTrans;

        /// <summary>
        /// Time.time at Enter, compared against _waitingTime.
        /// </summary>
        private float _timer;

        public override void Enter()
        {


            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();

            // Animations
            _entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
            _timer = Time.time;
            // Lets AIPath move the mob again on entering idle.
            _entity.GetAIPath().canMove = true;
        }

        public override void Execute()
        {
            Vector2 dir = Vector2.zero;
            // Desired velocity in local space: x becomes sideways input and z becomes forward
            // input.
            Vector3 localVelocity = _selfTrans.InverseTransformDirection(_entity.GetAIPath().desiredVelocity);
            dir.x = localVelocity.x;
            dir.y = localVelocity.z;

            // look at position interpolation towards player
            Vector3 lookAt = _entity.GetCharacterMover().GetTargetPos();
            Vector3 lookAtPlayer = _selfTrans.position + _selfTrans.forward * 10f + _lookAtOffset;

            // Lerp clamps its factor to 1; with a 0.02 s frame and a rotation speed of 10, the
            // look target moves 20% of the way each frame.
            float lerpAmount = Time.deltaTime * _entity.GetAIPath().rotationSpeed;
            lookAt = Vector3.Lerp(lookAt, lookAtPlayer, lerpAmount);

            _entity.GetCharacterMover().SetMoveInputs(dir, lookAt, true);

            // After 20 s by default the mob switches to Walk; if it also detects the player in
            // that frame, the Attack change below comes last.
            if (Time.time - _timer > _waitingTime)
            {
                _entity.ChangeState(HumanoidInput.States.Walk);
            }

            // check if player somewhere near
            if (_entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle)|| _entity.GetIsAgressive())
            {
                _entity.ChangeState(HumanoidInput.States.Attack);
            }
        }

        public override void Exit()
        {
           
        }
    }
}
