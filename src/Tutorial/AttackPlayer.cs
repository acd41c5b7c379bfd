/*
 * Tutorial AI state that, on each Execute, keeps the character still while aiming at a point 1.5
 * units above the player and holding the attack input on; Enter and Exit do nothing.
 */
namespace Tutorial
{
    using Core.Character.AI;
    using FSM;
    using UnityEngine;

    public class AttackPlayer : FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        public override HumanoidTutorInput.States StateID => HumanoidTutorInput.States.AttackPlayer;

        public override void Enter()
        {
            
        }

        public override void Execute()
        {
            var selfTrans = _entity.GetSelfTrans();
            Vector2 move = Vector2.zero;
            Vector3 targetPosition = _entity.GetPlayerTrans().position + Vector3.up * 1.5f;
            _entity.GetCharacterMover().SetMoveInputs(move, targetPosition, true);
            _entity.GetCharacterAttacker().SetAttackInputs(true);
        }

        public override void Exit()
        {
            
        }
    }
}
