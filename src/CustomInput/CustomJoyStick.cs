/*
 * A virtual on-screen joystick. On press it jumps to the touch point, and on drag it follows the
 * pointer within a radius scaled by the canvas scale factor. It writes the normalized offset into
 * two CustomAxis values registered under serialized axis names. The active entry of a serialized
 * preset array sets the rest position and whether the graphics hide when released. Pointer up,
 * disabling, or losing every touch puts both graphics back at rest and zeroes the axes.
 */
using System;
using SimpleUI;
using UnityEngine;
using UnityEngine.EventSystems;


namespace CustomInput
{
    public class CustomJoyStick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField] private JoystickType[] _joystickType;
        [SerializeField] private float _movementRange = 80;
        [SerializeField] private RectTransform _joystickBase;
        [SerializeField] private RectTransform _stick;
        [SerializeField] private string _vertAxisName;
        [SerializeField] private string _horAxisName;

        private int _actualType;
        private Camera _currentEventCamera;

        private CustomAxis _vertAxis;
        private CustomAxis _horAxis;

        private bool _isPressed;

        /// <summary>
        /// Switching presets reruns Awake, which also puts new axis objects into the shared
        /// dictionary. The index must be within the preset array.
        /// </summary>
        public void SetNewType(int type)
        {
            _actualType = type;
            Awake();
        }

        private void Awake()
        {
            _stick.localPosition = _joystickType[_actualType].StartPos;
            _joystickBase.localPosition = _joystickType[_actualType].StartPos;
            
            _vertAxis = new CustomAxis(_vertAxisName);
            _horAxis = new CustomAxis(_horAxisName);
            // Registering by name lets other code read these axes through CustomAxis.AllAxis. A
            // later control using the same names overwrites these entries.
            CustomAxis.AllAxis[_vertAxisName] = _vertAxis;
            CustomAxis.AllAxis[_horAxisName] = _horAxis;
            Show(!_joystickType[_actualType].HideOnRelease);
        }

        private void OnDisable()
        {
            ForceUp();
        }

        private void Show(bool state)
        {
            _joystickBase.gameObject.SetActive(state);
            _stick.gameObject.SetActive(state);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _currentEventCamera = eventData.pressEventCamera;
            Vector3 stickWorldPos = _joystickType[_actualType].StartPos;
            // The out parameter overwrites the StartPos value assigned above. The press camera is
            // used to convert the screen point into a world point on the stick's rectangle.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_stick, eventData.position, _currentEventCamera, out stickWorldPos);
            _stick.position = stickWorldPos;
            _joystickBase.position = stickWorldPos;
            if (_joystickType[_actualType].HideOnRelease)
                Show(true);
            _isPressed = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _currentEventCamera = eventData.pressEventCamera;
            Vector3 stickWorldPos = _joystickType[_actualType].StartPos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_stick, eventData.position, _currentEventCamera, out stickWorldPos);
            
            // The offset from the base to the pointer is split into a unit direction and a length.
            // A zero length gives a zero direction, which avoids a division by zero.
            Vector3 localPos = stickWorldPos - _joystickBase.position;
            float actualLength = localPos.magnitude;
            Vector3 dir = actualLength > 0f ? localPos / actualLength : Vector3.zero;
            float scaleFactor = SimpleUI.SimpleUI.Instance.GetCanvas().scaleFactor;
            // The range is multiplied by the canvas scale factor to match the scale of the
            // positions. With range 80 and scale factor 2, the stick stops 160 units from the
            // base.
            actualLength = Mathf.Clamp(actualLength, 0, _movementRange  * scaleFactor);
            _stick.position = _joystickBase.position + dir * actualLength;

            Vector3 movementVector = _stick.position - _joystickBase.position;
            // Dividing by the same scaled range maps the offset into -1..1. A 40-unit upward
            // offset at range 80 and scale factor 1 gives a vertical value of 0.5.
            _vertAxis.Value = Mathf.Clamp(movementVector.y * (1/ (_movementRange  * scaleFactor)), -1, 1);
            
            _horAxis.Value = Mathf.Clamp(movementVector.x * (1/ (_movementRange * scaleFactor)), -1, 1);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ForceUp();
        }

        private void Update()
        {
            // Fallback for a missed pointer-up: once a press is recorded and no touches remain,
            // the stick is reset and the flag cleared.
            if (_isPressed && Input.touchCount == 0)
            {
                ForceUp();
                _isPressed = false;
            }
        }

        private void ForceUp()
        {
            // Both graphics return to the preset rest position and both axes go to zero. The
            // graphics are hidden only if the preset hides on release.
            _joystickBase.localPosition = _joystickType[_actualType].StartPos;
            _stick.localPosition = _joystickType[_actualType].StartPos;
            
            _vertAxis.Value = 0f;
            _horAxis.Value = 0f;
            if (_joystickType[_actualType].HideOnRelease)
                Show(false);
        }

        /// <summary>
        /// Serializable so that Unity stores the presets and shows them in the inspector.
        /// </summary>
        [Serializable]
        private class JoystickType
        {
            public string Name;
            public bool HideOnRelease;
            public Vector3 StartPos;
        }
    }
}
