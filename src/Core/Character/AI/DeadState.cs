/*
 * Humanoid death state whose only work is setting the path follower's canMove to true on entry.
 */
using System;
using FSM;

namespace Core.Character.AI
{
	[Serializable]
	public class DeadState : FSMState<HumanoidInput, HumanoidInput.States>
	{
		public override HumanoidInput.States StateID => HumanoidInput.States.Dead;

		public override void Enter()
		{
			_entity.GetAIPath().canMove = true;
		}

		public override void Execute()
		{
		}

		public override void Exit()
		{
		}
	}
}
