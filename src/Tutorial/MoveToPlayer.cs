/*
 * Moves a tutorial humanoid toward the player along its AI path at a run and switches to
 * AttackPlayer once it is within attack range.
 */
using Core.Character;
using Core.Character.AI;

using SimpleUI;
using UnityEngine;
using static Core.Character.FirstPersonHands.FirstPersonControl;

namespace Tutorial
{
    public class MoveToPlayer : FSM.FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        public override HumanoidTutorInput.States StateID => HumanoidTutorInput.States.MoveToPlayer;

        private float _attackDistance = 1.5f;

        public override void Enter()
        {
            _entity.GetMoveStyleManager().SetMoveStyle(MoveStyle.Run);
        }

        public override void Execute()
        {
            Transform selfTrans = _entity.GetSelfTrans();
            Vector2 currMoveInput = Vector2.zero;

            Transform player = _entity.GetPlayerTrans();
            // The desired velocity is converted into the humanoid's own space, so x drives
            // strafing and z drives forward input.
            Vector3 localVelocity = selfTrans.InverseTransformDirection(_entity.GetAIPath().desiredVelocity);
            Vector3 lookAtPoint = player.position + Vector3.up * 1.5f;

            _entity.GetDestSetter().target = player;

            float sqrtDistanceToTarget = Vector3.SqrMagnitude(player.position - selfTrans.position);
            // Squared distances avoid a square root here: the 1.5-unit range is compared against
            // 2.25.
            if (sqrtDistanceToTarget < (_attackDistance * _attackDistance))
            {
                _entity.ChangeState(HumanoidTutorInput.States.AttackPlayer);
            }

            currMoveInput.x = localVelocity.x;
            currMoveInput.y = localVelocity.z;
            // Input fades over the last unit before range. At 2.0 units the factor is 0.5, from
            // 2.5 units up it is 1, and inside 1.5 it is 0, so the frame that switches to
            // AttackPlayer sends no movement.
            currMoveInput *= (Mathf.Clamp(Mathf.Sqrt(sqrtDistanceToTarget) - _attackDistance, 0f, 1f));

            _entity.GetCharacterMover().SetMoveInputs(currMoveInput, lookAtPoint, true);
        }

        public override void Exit()
        {
            _entity.GetAIPath().canMove = false;
        }
    }
}
