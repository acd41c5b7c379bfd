/*
 * Drives the global map camera on the XZ plane. Start waits one frame, places the camera at the
 * raft position plus a fixed offset, and records that position as the drag origin. Until then
 * Update does nothing. After that, each frame either eases toward a target set by
 * SetPositionToMove or runs touch handling. Touch handling covers one-finger drag, a tap that
 * opens trip info for a travelable island, a pinch that changes field of view within a band around
 * a base value, and a spring back to the clamped area and base FOV. A pointer-over-UI flag is
 * stored at the end of each frame and gates taps and drags on the next frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

namespace Core.GlobalMap
{
    public class CameraMover : MonoBehaviour
    {
        public static CameraMover Instance;
        /// <summary>
        /// The offset is added to every world target and subtracted before area checks, so
        /// AreaManager always works with ground positions.
        /// </summary>
        [SerializeField] private Vector3 _camOffset = new Vector3(10, 102.1f, -135);
        [SerializeField] private float _mouseMoverSens = 20;
        
        private Camera _mainCam;
        private Vector2 _prevPosFirstFinger;
        private Vector2 _prevPosSecondFinger;
        private Vector3 _moveDirection;
        private Vector3 _prevMousePos;
        private float _moveCamSpeed = 1.5f;
        private float _scrollSpeed = 0.015f;
        private Vector3 _newCamPos;
        private float _pinchDir;
        private float _fov;
        private float _returningSpeed = 3;
        private float _prevDistance;
        private float _currentDistance;
        /// <summary>
        /// This is the resting field of view. Zoom is clamped to _currentFov ± _zoomBonus, 10 to 18
        /// with the defaults, and always eases back toward it.
        /// </summary>
        private float _currentFov = 14;
        private float _zoomBonus = 4;
        private bool _canMoveX;
        private bool _canMoveY;
        private bool _isPointerOverGameObjectInLastFrame;
        private NavMeshHit _closestToHit;

        public void ChangeScrollSpeed(float value) => _scrollSpeed = value;
        public void ChangeCamSpeed(float value) => _moveCamSpeed = value;
        /// <summary>
        /// This sets how far zoom may stray from the base FOV in either direction.
        /// </summary>
        public void FOVPenalty(float value) => _zoomBonus = value;

        private void OnEnable()
        {
            Instance = this;
        }
        
        private IEnumerator Start()
        {
             // Waiting until the end of the first frame means the camera lookup and the raft
             // position are read only after that frame has finished.
             yield return new WaitForEndOfFrame();
             _mainCam = Camera.allCameras[0];
             _mainCam.transform.position = RaftMover.instance.transform.position + _camOffset;
             _newCamPos = RaftMover.instance.transform.position + _camOffset;
             _fov = _mainCam.fieldOfView;
             // The first drag origin is the starting camera position. The release spring in
             // TouchMover compares against it.
             _startDragPos = _mainCam.transform.position;
        }

        private bool _isMovingToPos;

        private void Update()
        {
            // _mainCam is assigned in Start after a frame, so earlier Updates are skipped.
            if(_mainCam == null)
                return;

            // While a programmatic move is active, it replaces touch input completely.
            if (_isMovingToPos)
            {
                MoveToSpecificPosition();
                return;
            }

            TouchMover();
        }

        public void SetPositionToMove(Vector3 position)
        {
            // The offset is added so the camera frames the given ground position the same way it
            // frames the raft.
            _newCamPos = position + _camOffset;
            _isMovingToPos = true;
        }
        
        private void MoveToSpecificPosition()
        {
            // The flag is computed before the step, so the move ends on the frame after the camera
            // comes within 2 units.
            _isMovingToPos = Vector3.Distance(_mainCam.transform.position, _newCamPos) > 2f;
            // Step length is proportional to the remaining distance, which gives an ease-out: at
            // 100 units with speed 1.5 and a 0.02 s frame, the camera moves 3 units.
            _mainCam.transform.position = Vector3.MoveTowards(_mainCam.transform.position, _newCamPos,
                _moveCamSpeed * Time.deltaTime * Vector3.Distance(_mainCam.transform.position, _newCamPos));
        }

        private bool _startDrag;
        private Vector3 _startDragPos;
        
        private void MouseMover()
        {
            // A click on release opens trip info only if the pointer was not over UI on the
            // previous frame.
            if (Input.GetMouseButtonUp(0) && !_isPointerOverGameObjectInLastFrame)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    var areaIsland = hit.transform.GetComponent<AreaIsland>();
                    if (hit.transform.CompareTag("Island") && areaIsland != null && areaIsland.CanTravel())
                    {
                        TravelManager.instance.ShowStartTripInformationCanvas(areaIsland.nameKey);
                    }
                }
            }
            
            // Dragging is allowed only while AreaManager accepts the current ground position.
            if (Input.GetMouseButton(0) && AreaManager.instance.CanMoveCam(_mainCam.transform.position - _camOffset))
            {
                // Moves under 2 pixels are ignored. Otherwise only the direction is used, so every
                // qualifying frame aims _mouseMoverSens units away, opposite to the mouse motion.
                if ((Input.mousePosition - _prevMousePos).magnitude > 2f && !_isPointerOverGameObjectInLastFrame)
                {
                    _moveDirection = (Input.mousePosition - _prevMousePos).normalized;
                    _prevMousePos = Input.mousePosition;
                    var currentPosition = _mainCam.transform.position;
                    var dirPositionX = -_moveDirection.x * _mouseMoverSens;
                    var dirPositionZ = -_moveDirection.y * _mouseMoverSens;
                    _newCamPos = new Vector3(dirPositionX, 0, dirPositionZ) + _mainCam.transform.position;
                    _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position, _newCamPos,
                        _moveCamSpeed * 2f * Time.deltaTime);
                    
                    _startDrag = true;
                }
            }
            else if (!Input.GetMouseButton(0))
            {
                var clampedVector = AreaManager.instance.GetClampedVector3(_newCamPos - _camOffset);
                clampedVector += _camOffset;
                _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position,
                    clampedVector, _moveCamSpeed * Time.deltaTime);
                _prevMousePos = Input.mousePosition;
                _startDrag = false;
            }

            _fov = _mainCam.fieldOfView;
            // One scroll unit changes FOV by _scrollSpeed × 50, which is 0.75 with the default
            // speed.
            _fov -= Input.GetAxis("Mouse ScrollWheel") * (_scrollSpeed * 50);
            _fov = Mathf.Clamp(_fov, _currentFov - _zoomBonus, _currentFov + _zoomBonus);
            _mainCam.fieldOfView = _fov;
            // Any zoom away from the base FOV eases back toward it on later frames.
            if (Mathf.Abs(_fov - _currentFov) > 0.1f)
            {
                _fov = Mathf.Lerp(_fov, _currentFov, _returningSpeed * Time.deltaTime);
                _mainCam.fieldOfView = _fov;
            }

            _isPointerOverGameObjectInLastFrame = EventSystem.current.IsPointerOverGameObject();
        }
        
        private void TouchMover()
        {
            // Camera input is ignored while any SimpleUI view is active.
            if(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.IsActiveAny())
                return;
            
            if (Input.touchCount == 1 && AreaManager.instance.CanMoveCam(_mainCam.transform.position - _camOffset))
            {
                // A touch that was over UI on the previous frame neither drags nor taps.
                if (_isPointerOverGameObjectInLastFrame)
                    return;

                var touchState = Input.GetTouch(0);

                // Deltas over 5 pixels count as a drag. The camera moves opposite the finger by
                // the raw pixel delta in world units, scaled by speed and frame time.
                if (touchState.deltaPosition.magnitude > 5f)
                {
                    _startDrag = true;
                    var dirPositionX = -Input.GetTouch(0).deltaPosition.x;
                    var dirPositionZ = -Input.GetTouch(0).deltaPosition.y;
                    var newPosition = _newCamPos = new Vector3(dirPositionX, 0, dirPositionZ) + _mainCam.transform.position;
                    _mainCam.transform.position = Vector3.LerpUnclamped(_mainCam.transform.position, newPosition,
                        _moveCamSpeed * Time.deltaTime);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended && !_startDrag)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))
                    {
                        var areaIsland = hit.transform.GetComponent<AreaIsland>();
                        if (hit.transform.CompareTag("Island") && areaIsland != null && areaIsland.CanTravel())
                        {
                            TravelManager.instance.ShowStartTripInformationCanvas(areaIsland.nameKey);
                        }
                    }
                }
            }
            else if (Vector3.Distance(_startDragPos, _newCamPos) > 10 && Input.touchCount == 0) //released
            {
                var clampedVector = AreaManager.instance.GetClampedVector3(_newCamPos - _camOffset);
                clampedVector += _camOffset;
                _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position,
                    clampedVector, _moveCamSpeed * Time.deltaTime);
                _startDragPos = _mainCam.transform.position;
                _startDrag = false;
            }

            if (Input.touchCount == 0)
            {
                _startDrag = false;
            }

            // The pinch direction is the previous finger spacing minus the current one. Spreading
            // from 200 to 220 pixels gives -20, which at speed 0.015 lowers FOV by 0.3 and zooms
            // in.
            if (Input.touchCount >= 2 && !EventSystem.current.IsPointerOverGameObject(0))
            {
                _prevPosFirstFinger = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
                _prevPosSecondFinger = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;
                _prevDistance = (_prevPosFirstFinger - _prevPosSecondFinger).magnitude;
                _currentDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                _pinchDir = _prevDistance - _currentDistance;
                _fov = _mainCam.fieldOfView;
                _fov += _scrollSpeed * _pinchDir;
                _fov = Mathf.Clamp(_fov, _currentFov - _zoomBonus, _currentFov + _zoomBonus);
                _mainCam.fieldOfView = _fov;
            }
            
            // Runs every frame, so a pinch zoom drifts back to the base FOV once the fingers stop.
            if (Mathf.Abs(_fov - _currentFov) > 0.1f)
            {
                _fov = Mathf.Lerp(_fov, _currentFov, _returningSpeed * Time.deltaTime);
                _mainCam.fieldOfView = _fov;
            }

            _isPointerOverGameObjectInLastFrame = EventSystem.current.IsPointerOverGameObject(0);
        }
    }
}
