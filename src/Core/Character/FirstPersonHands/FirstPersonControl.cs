/*
 * First-person controller for the player body and its camera. Start moves the first camera onto
 * _cameraParent and parents it there; then each Update turns the body (yaw) and camera parent
 * (pitch) from mouse axes or toward a look target, moves the CharacterController from the movement
 * axes, writes a move speed to the animator and, only for the Player control type, forwards attack
 * input and the equipment attack-speed stat. Move style and control type are set from outside and
 * change camera height, speed and which velocity feeds the animator.
 */
using Core.Character.InputSpace;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using CustomInput;
using Pathfinding;


namespace Core.Character.FirstPersonHands
{
    public class FirstPersonControl : MonoBehaviour
    {
        [SerializeField] private string _moveVertInput = "Vertical";
        [SerializeField] private string _moveHorInput = "Horizontal";
        [SerializeField] private string _mouseVertInput= "Mouse Y";
        [SerializeField] private string _mouseHorInput = "Mouse X";
        [SerializeField] private Transform _cameraParent;
        [SerializeField] private AttackInput _attack;

        [SerializeField] private float _minLimit = -10;
        [SerializeField] private float _maxLimit = 80;
        [SerializeField] private float _speed = 10;
        [SerializeField] private float _lookSens  = 20;

        [SerializeField] private Vector3 _crouchOffset = new Vector3(0, -2, 0);
        [SerializeField] private Vector3 _autoHarvestOffset = new Vector3(0, 0.1f, 0); 

        private FPCharacterAttacker _characterAttacker;

        private Transform _cameraTrans;
        private Vector3 _startCameraPos;

        private Vector3 _newRotationHorizontal;
        private Vector3 _newRotationVertical;

        private Vector3 _moveDirection;

        private CharacterController _characterController;
        private Animator _anim;
        private AIPath _aIPath;
        private MoveStyle _currentMoveStyle = MoveStyle.Run;

        private float _moveStyleSwitchSpeed = 5;
        public Transform CameraParent => _cameraParent;
        public MoveStyle CurrentMoveStyle => _currentMoveStyle;
        public ControlType CurrentControlType => _currentControlType;

        private ControlType _currentControlType;

        /// <summary>
        /// Static, so one flag stops movement and gravity for every instance.
        /// </summary>
        public static bool IsLockMove;
        private Transform _currentTarget;
        /// <summary>
        /// Vector3.zero marks the previous position as not yet recorded.
        /// </summary>
        private Vector3 _oldPos = Vector3.zero;

        private EquipmentModule _equipmentModule;
        
        private void Start ()
        {
            _aIPath = GetComponent<AIPath>();
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
            _cameraTrans = Camera.allCameras[0].transform;
            
            // Near clip becomes a tenth and far clip half of the camera's current values.
            _cameraTrans.GetComponent<Camera>().nearClipPlane *= 0.1f;
            _cameraTrans.GetComponent<Camera>().farClipPlane*= 0.5f;
            
            _cameraTrans.position = _cameraParent.position;
            _cameraTrans.rotation = _cameraParent.rotation;
            _cameraTrans.parent = _cameraParent;
            // Base local position of the camera parent; GetCameraOffset values are added to it
            // each frame.
            _startCameraPos = _cameraParent.localPosition;
            _anim = GetComponent<Animator>();
            _characterController = GetComponent<CharacterController>();
            _characterAttacker = GetComponent<FPCharacterAttacker>();
            _currentMoveStyle = MoveStyle.Run;
        }

        public void SetMoveStyle(MoveStyle newStyle)
        {
            _currentMoveStyle = newStyle;
        }
        
        public void SetControlType(ControlType controlType)
        {
            _currentControlType = controlType;
        }

        public void SetMoveStyleRun()
        {
            _currentMoveStyle = MoveStyle.Run;
        }

        private void Update ()
        {
            CameraMoving();
            CharacterMoving();
            UpdateAnimatorMoveDelta();
            bool isAttackInput = false;
            if (_currentControlType == ControlType.Player)
            {
                // Attack input and attack speed are handled only for Player; AutoHarvester control
                // skips them.
                _attack.SetInputs(out isAttackInput);
                _characterAttacker.SetAttackInputs(isAttackInput);
                _anim.SetFloat(AnimatorHashes.AttackSpeed, _equipmentModule.GetAttackSpeedStat());
            }
        }

        private float GetYAngleForTarget(Transform currentTarget)
        {
            // Temporarily rotates the body with LookAt to read the yaw that faces the target, then
            // restores the original angles.
            var nexAngle = transform.localEulerAngles;
            transform.LookAt(currentTarget);
            var result = transform.localEulerAngles.y;
            transform.localEulerAngles = nexAngle;
            return result;
        }
        private float GetXAngleForTarget(Transform currentTarget)
        {
            var nexAngle = _cameraParent.localEulerAngles;
            _cameraParent.LookAt(currentTarget);
            var result = _cameraParent.localEulerAngles.x;
            _cameraParent.localEulerAngles = nexAngle;
            return result;
        }

        private Vector3 GetCameraOffset()
        {
            // AutoHarvester offset takes precedence over the crouch offset.
            if(_currentControlType == ControlType.AutoHarvester)
            {
                return _autoHarvestOffset;
            }
            if (_currentMoveStyle == MoveStyle.Crouch)
            {
                return _crouchOffset;
            }
            return Vector3.zero;
        }

        private float GetCameraPositionInterpolationCoeff()
        {
            // With speed 5 at 60 fps the coefficient is about 0.083, so roughly 8% of the
            // remaining distance is closed per frame.
            return Time.deltaTime * _moveStyleSwitchSpeed;
        }
        
        private void CameraMoving()
        {
            var newPos = _startCameraPos + GetCameraOffset();
            _cameraParent.localPosition = Vector3.Lerp(_cameraParent.localPosition, newPos, GetCameraPositionInterpolationCoeff());
            var mouseVert = CustomAxis.AllAxis[_mouseVertInput].GetAxisValue();
            var mouseHor = CustomAxis.AllAxis[_mouseHorInput].GetAxisValue();
            
            var currentValueHor = transform.localEulerAngles.y + mouseHor;
            var currentValueVer = _cameraParent.localEulerAngles.x - mouseVert;

            // A look target overrides mouse input for both angles.
            if(_currentTarget != null)
            {
                currentValueHor = GetYAngleForTarget(_currentTarget);
                currentValueVer = GetXAngleForTarget(_currentTarget);
            }

            _newRotationHorizontal.y = Mathf.LerpAngle(transform.localEulerAngles.y, currentValueHor, Time.deltaTime * _lookSens);
            _newRotationHorizontal.x = transform.localEulerAngles.x;
            _newRotationVertical.y = transform.localEulerAngles.y;

            _newRotationVertical.x = Mathf.LerpAngle(_cameraParent.localEulerAngles.x, currentValueVer, Time.deltaTime * _lookSens);

            // Euler pitch comes back in 0–360; wrapping lets the clamp work on negative values,
            // e.g. 350 becomes -10, which the default limits of -10 to 80 allow.
            if (_newRotationVertical.x > 180)
            {
                _newRotationVertical.x -= 360;
            }
            _newRotationVertical.x = Mathf.Clamp(_newRotationVertical.x, _minLimit, _maxLimit);

            // The body keeps its own x rotation and takes the new yaw; the camera parent is set in
            // world space from the new pitch and the body yaw, with zero roll for both.
            transform.rotation = Quaternion.Euler(_newRotationHorizontal);
            _cameraParent.rotation = Quaternion.Euler(_newRotationVertical);

        }

        private float GetAnimatorMoveDelta()
        {
            if (_currentControlType == ControlType.AutoHarvester)
            {
                // Under AutoHarvester the path follower's velocity drives the animation; otherwise
                // the measured position change does.
                return _aIPath.velocity.magnitude;
            }
            return GetMoveDelta().magnitude;
        }

        private void UpdateAnimatorMoveDelta()
        {
            _anim.SetFloat(AnimatorHashes.MoveDelta, GetAnimatorMoveDelta());
        }
        
        private void CharacterMoving ()
        {
            if (!IsLockMove)
            {
                // Each axis is clamped separately, so diagonal input has length up to about 1.414.
                var vert = Mathf.Clamp(CustomAxis.AllAxis[_moveVertInput].GetAxisValue(), -1, 1);
                var hor = Mathf.Clamp(CustomAxis.AllAxis[_moveHorInput].GetAxisValue(), -1, 1);

                _moveDirection = transform.TransformDirection(new Vector3(hor, 0, vert));

                _characterController.Move(_moveDirection * Time.deltaTime * GetResultSpeed());
                // Gravity is a separate Move at constant Physics.gravity speed each frame, not an
                // accumulating fall velocity.
                _characterController.Move(Physics.gravity * Time.deltaTime);
            }
        }

        private Vector3 GetMoveDelta()
        {
            if(_oldPos == Vector3.zero)
            {
                _oldPos = transform.position;
            }
            // Horizontal speed in units per second from last frame's position; the first call
            // stores the position and returns zero.
            Vector3 result = (transform.position - _oldPos) / Time.deltaTime;
            _oldPos = transform.position;
            result.y = 0;
            return result;
        }

        public float GetResultSpeed()
        {
            // Example: _speed 10 while crouching with a speed stat of 30 gives 10 × 0.56 + 30/15 =
            // 7.6.
            var addSpeed = _equipmentModule.GetPlayerSpeedStat()/15;

            return _speed * (_currentMoveStyle == MoveStyle.Crouch ? 0.56f : 1) + addSpeed;
        }

        public void SetLookAtTarget(Transform target)
        {
            // While set, CameraMoving turns body and camera toward this target instead of
            // following the mouse; null restores mouse look.
            _currentTarget = target;
        }

        public enum MoveStyle
        {
            Walk,
            Run,
            Crouch
        };

        public enum ControlType
        {
            Player,
            AutoHarvester
        };
    }
}
