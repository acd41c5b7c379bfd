/*
 * Per-frame player controller. It reads move and look input through MovingInput and passes the
 * move vector and aim point to CharacterMover. It also forwards the attack button to
 * CharacterAttacker. The static IsLockMove flag zeroes movement for every PlayerInput while the
 * aim point keeps updating.
 */
using UnityEngine;

namespace Core.Character.InputSpace
{
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    public class PlayerInput : MonoBehaviour
    {
        public static bool IsLockMove;

        [SerializeField] private MovingInput _firstPersonMoving;
        [SerializeField] private AttackInput _attack;

        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;

        private CharacterController _charContr;

        private Transform _headTrans;
        private Transform _target;

        private void Start()
        {
            _charContr = GetComponent<CharacterController>();
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();

            // The object's own transform serves as the head, so the aim point is measured from its
            // position.
            _headTrans = transform;

            _firstPersonMoving.Init(_headTrans);
        }
        
        private void Update()
        {
            Vector2 moveInput = Vector2.zero;
            Vector3 targetPos = Vector3.zero;
            _firstPersonMoving.SetInputs(out moveInput, out targetPos, Time.deltaTime);
            if (IsLockMove)
                moveInput = Vector2.zero;
            _charMover.SetMoveInputs(moveInput, targetPos, true);

            // Shifts the controller center along z with pitch. xAngle is brought into -180..180,
            // then -80 maps to -0.3, 0 to 0 and 80 to 0.3; Lerp clamps angles beyond that range.
            float xAngle = _headTrans.eulerAngles.x;
            if(xAngle>180f)
                xAngle-=360;
            Vector3 center = _charContr.center;
            center.z = Mathf.Lerp(-0.3f, 0.3f, (xAngle + 80f) / 160f);
            _charContr.center = center;
            bool isAttack = false;
            _attack.SetInputs(out isAttack);
            _charAttacker.SetAttackInputs(isAttack);
        }
        
        public CharacterMover GetCharacterMover() => _charMover;
        public MovingInput GetFirstPersonMovingInput() => _firstPersonMoving;
        public Transform GetLookTarget() => _target;

        /// <summary>
        /// Also switches MovingInput between free mouse look (null) and tracking the given
        /// transform.
        /// </summary>
        public void SetLookAtTarget(Transform target)
        {
            _target = target;
            _firstPersonMoving.SetLookAtTarget(target);
        }
    }
}
