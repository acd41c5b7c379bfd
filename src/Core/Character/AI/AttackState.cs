/*
 * Humanoid attack state: Enter turns on aggression, applies the configured move style, caches the
 * target's IDamageable and creates a destination object at the target for the path follower. Each
 * Execute keeps that object on the target, stops moving inside _stoppingDistance, passes the
 * entity's local speed and an eased look point to the character mover, and requests an attack
 * inside _attackDistance while the target can be damaged. Exit clears the animator's attack flag
 * and destroys the destination object.
 */
using System;
using FSM;
using UnityEngine;
using static Core.Character.FirstPersonHands.FirstPersonControl;

namespace Core.Character.AI
{
	[Serializable]
	public class AttackState : FSMState<HumanoidInput, HumanoidInput.States>
	{
		[SerializeField] private float _stoppingDistance = 2f;
		[SerializeField] private float _attackDistance = 2.5f;
		[SerializeField] private MoveStyle _moveStyle = MoveStyle.Run;
		[SerializeField] private float _moveSpeed = 3f;
		
		private Vector3 _lookVector;
		private Transform _selfTrans;
		/// <summary>
		/// Read from the entity on every access, while _targetDamageable is fixed at Enter.
		/// </summary>
		private Transform _targetTrans => _entity.GetTargetTransform();
		private IDamageable _targetDamageable;
		private Transform _destTrans;

		public override HumanoidInput.States StateID => HumanoidInput.States.Attack;

		public override void Enter()
		{
			_entity.SetAgression(true);
			_selfTrans = _entity.GetSelfTransform();
			_entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
			
			_targetDamageable = _targetTrans.GetComponent<IDamageable>();
			
			_destTrans = new GameObject("DestTrans").transform;
			_destTrans.position = _targetTrans.position;
			_entity.GetDestSetter().target = _destTrans;
			_entity.GetAIPath().canMove = true;
		}

		public override void Execute()
		{
			var dis = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);
			
			_destTrans.position = _targetTrans.position;
			_entity.GetAIPath().canMove = dis > _stoppingDistance* _stoppingDistance;

			Vector2 localSpeed2d = Vector2.zero;
			var localSpeed3d = _entity.GetLocalSpeed();
			localSpeed2d.x = localSpeed3d.x;
			localSpeed2d.y = localSpeed3d.z;
			
			var needLookPoint = _targetTrans.position + _targetTrans.up * 1.5f;

			var rotSpeed = Time.deltaTime * _entity.GetAIPath().rotationSpeed;
			// _lookVector is a world point eased toward 1.5 units along the target's up; Enter
			// never resets it, so it starts from its last value, Vector3.zero the first time.
			_lookVector = Vector3.Lerp(_lookVector, needLookPoint,
								rotSpeed);

			_entity.GetCharacterMover().SetMoveInputs(localSpeed2d, _lookVector, true);

			dis = Vector3.SqrMagnitude(_selfTrans.position - _targetTrans.position);
			var currentAttackInput = dis < _attackDistance * _attackDistance && _targetDamageable.CanBeDamaged();
			_entity.GetCharacterAttacker().SetAttackInputs(currentAttackInput);
			
		}

		public override void Exit()
		{
			_entity.GetAnim().SetBool(AnimatorHashes.isAttack, false);
			UnityEngine.Object.Destroy(_destTrans.gameObject);
		}
	}
}
