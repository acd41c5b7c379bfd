/*
 * Moves and turns a humanoid using inputs from player or AI code. SetMoveInputs and SetStateInput
 * only store values; OnAnimatorIK passes them to a CharacterMoving, which drives animator
 * parameters, look-at IK and body yaw. For the player, Update also moves the CharacterController
 * along the input direction, scaled by an equipment speed stat, and OnAnimatorIK applies gravity.
 * For non-player humanoids that aren't flagged aggressive, the look target is replaced with a
 * point ahead along their actual movement.
 */
using UnityEngine;

namespace Core.Character
{
    [RequireComponent(typeof(CharacterStats))]
    [RequireComponent(typeof(Animator))]

    public class CharacterMover : MonoBehaviour
    {
        #region EDITOR FIELDS
        [SerializeField]
        private Moving _animatorParams;
        #endregion

        #region PRIVATE FIELDS
        CharacterStats _characterStats;
        Transform _selfTrans;
        Animator _anim;
        CharacterController _charContr;
        CharacterMoving _moving;
        AI.HumanoidInput _humanoidInput;

        /// <summary>
        /// Per-frame inputs cached by the setters and used in OnAnimatorIK.
        /// </summary>
        bool _isSimpleRot;
        Vector2 _moveInput;
        float _state;
        Vector3 _targetPos;
        #endregion

        #region PUBLIC FIELDS
        /// <summary>
        /// Check the ownerships
        /// </summary>
        public bool IsPlayer;
        #endregion

        private void Awake()
        {
            _characterStats = GetComponent<CharacterStats>();
            _selfTrans = transform;
            _anim = GetComponent<Animator>();
            _charContr = GetComponent<CharacterController>();
            _humanoidInput = GetComponent<AI.HumanoidInput>();
            _moving = new CharacterMoving(_anim, _characterStats.MoveStats, _animatorParams);
            // IsPlayer is overwritten from the tag on the root object, so the serialized value
            // doesn't survive Awake.
            IsPlayer = this.IsPlayerComponent();
        }

        void Start()
        {
            // Default look target 25 units straight ahead, used until the first SetMoveInputs
            // call.
            _targetPos = _selfTrans.position + _selfTrans.forward * 25;
        }

        public void SetMoveInputs(Vector2 moveInput, Vector3 targetPos, bool isSimpleRot)
        {
            _moveInput.x = moveInput.x;
            _moveInput.y = moveInput.y;

            // Non-aggressive AI looks where it is actually walking instead of at the target it was
            // given.
            if (!IsPlayer && _humanoidInput!= null && !_humanoidInput.IsAgressive)
            {
                // GetMoveDelta keeps state between calls and divides by this frame's deltaTime, so
                // it measures speed correctly only when called once per frame.
                var delta = GetMoveDelta();

                // delta is a horizontal speed in units per second. For example, moving 0.02 units
                // in a 0.016 s frame gives 1.25, which is above 0.5, so the look point is 1.25
                // units ahead and 1.5 up.
                if (Mathf.Abs(delta.magnitude) > 0.5f)
                {
                    targetPos = transform.position + delta + Vector3.up * 1.5f;
                }
            }

            _targetPos = targetPos;
            _isSimpleRot = isSimpleRot;
        }

        public void SetStateInput(float state)
        {
            _state = state;
        }

        private Vector3 _oldPos = Vector3.zero;
        private Vector3 GetMoveDelta()
        {
            // A zero baseline marks the first call; the baseline is set to the current position,
            // so that call returns zero.
            if (_oldPos == Vector3.zero)
            {
                _oldPos = transform.position;
            }

            // Dividing by deltaTime turns the displacement into a velocity; y is then dropped so
            // only horizontal motion counts.
            var delta = (transform.position - _oldPos)/Time.deltaTime;
            _oldPos = transform.position;
            delta.y = 0;
            return delta;
        }

        void OnAnimatorIK()
        {
            // Gravity applies only to the player and is applied in the IK pass, separately from
            // the input movement in Update.
            if (IsPlayer && _charContr)
            {
                if (_charContr.enabled)
                    _charContr.Move(Physics.gravity * Time.deltaTime);
            }

            _moving.Move(_selfTrans, _targetPos, _moveInput, _state, _isSimpleRot, Time.deltaTime);
        }

        private void Update()
        {
            if (IsPlayer && _anim.enabled)
            {
                if (_charContr == null || _charContr.enabled)
                {
                    // Speed is the equipment player speed stat divided by 20; a stat of 100 gives
                    // 5 units per second.
                    var statsModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule>();
                    var speed = statsModule.GetPlayerSpeedStat() / 20f;
                    // Input is in local space, with x for strafing and y for forward, and is
                    // rotated into world space by the character's facing.
                    var dir = _selfTrans.TransformDirection(new Vector3(_moveInput.x, 0, _moveInput.y));
                    // A negative Sneak value means sneaking and scales speed by 0.56, so 5 units
                    // per second becomes 2.8.
                    var sneakSpeedKoef = _anim.GetFloat(AnimatorHashes.Sneak) < 0f ? 0.56f : 1f;
                    var move = dir * speed * sneakSpeedKoef * Time.deltaTime;

                    if (_charContr != null)
                    {
                        _charContr.Move(move);
                    }
                }
            }
        }

        public Vector3 GetTargetPos()
        {
            return _targetPos;
        }

        public Vector2 GetMoveInput()
        {
            return _moveInput;
        }
    }
}
