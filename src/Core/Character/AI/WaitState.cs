/*
 * An FSM state that walks the humanoid to a random reachable point within _walkRadius. Enter picks
 * the point, creates a temporary target transform for the destination setter and enables movement.
 * Execute feeds the local speed and a smoothed look target to the character mover every tick. It
 * switches to Idle on arrival or after stalling, and to Attack when an enemy is found or the
 * entity is aggressive. Exit destroys the temporary transform.
 */
namespace Core.Character.AI
{
    using FSM;
    using UnityEngine;
    using static Core.Character.FirstPersonHands.FirstPersonControl;

    [System.Serializable]
    public class WaitState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        [SerializeField]
        private float _walkRadius = 25f;

        [SerializeField]
        private float _stoppingDistance = 2f;

        [SerializeField]
        private Vector3 _lookAtOffset = Vector3.up;

        [SerializeField]
        private float _maxCatchRadius = 12f;

        [SerializeField]
        private float _minCatchRadius = 0.5f;

        [SerializeField]
        private float _FOVAngle = 60f;

        [SerializeField]
        private MoveStyle _moveStyle = MoveStyle.Walk;
        [SerializeField]
        private float _maxWaitingTime = 1f;

        private Vector3 _navPoint;

        private Transform _selfTrans;

        private Transform _destTrans;

        private float _waitingTime;

        /// <summary>
        /// The state machine knows this state by the Walk ID.
        /// </summary>
        public override HumanoidInput.States StateID => HumanoidInput.States.Walk;

        public override void Enter()
        {
            _waitingTime = 0f;
            _selfTrans = _entity.GetSelfTransform();
            // If no random point is found, the state hands over to Idle and skips the rest of the
            // setup.
            if (_entity.GetRandomNavPoint(_walkRadius, out _navPoint) == false)
            {
                _entity.ChangeState(HumanoidInput.States.Idle);
                return;
            }
            _destTrans = new GameObject("DestTrans").transform;
            _destTrans.position = _navPoint;
            _entity.GetDestSetter().target = _destTrans;

            _entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
            _entity.GetAIPath().canMove = true;
        }

        public override void Execute()
        {
            // Any tick with desired speed under 1 counts towards stalling, and a faster tick
            // resets the count.
            if(_entity.GetAIPath().desiredVelocity.magnitude < 1f)
            {
                _waitingTime += Time.deltaTime;
            }
            else
            {
                _waitingTime = 0f;
            }

            Vector2 speed = Vector2.zero;
            Vector3 input = _entity.GetLocalSpeed();
            speed.x = input.x;
            speed.y = input.z;

            Vector3 targetPos = _entity.GetCharacterMover().GetTargetPos();
            // Vector3.Lerp clamps its factor to 1, so with a delta time of 0.02 and a rotation
            // speed of 360 the step is 7.2 and the look target snaps straight to the point.
            float step = Time.deltaTime * _entity.GetAIPath().rotationSpeed;

            targetPos = Vector3.Lerp(targetPos, _navPoint + _lookAtOffset, step);

            _entity.GetCharacterMover().SetMoveInputs(speed, targetPos, true);
            // Compares squared distances, so a stopping distance of 2 means within 2 units;
            // stalling for more than _maxWaitingTime also ends the walk.
            if (Vector3.SqrMagnitude(_navPoint - _selfTrans.position) < _stoppingDistance * _stoppingDistance|| _waitingTime > _maxWaitingTime)
            {
                _entity.ChangeState(HumanoidInput.States.Idle);
            }

            // This check runs even after an Idle change in the same tick, so when both conditions
            // hold, Attack is requested last.
            if (_entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle) || _entity.GetIsAgressive())
            {
                _entity.ChangeState(HumanoidInput.States.Attack);
            }
        }

        public override void Exit()
        {
            // Enter can return early without creating _destTrans, so it may be missing here.
            if (_destTrans != null)
            {
                GameObject.Destroy(_destTrans.gameObject);
                _destTrans = null;
            }
        }
    }
}
