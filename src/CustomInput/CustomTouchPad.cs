/*
 * A touch area that turns drag deltas into look-style axis values. The axes are registered under
 * serialized names that default to the legacy mouse axis names, so CustomAxis.GetAxisValue adds
 * them to Input.GetAxis for those names. Values are scaled by a serialized sensitivity and by a
 * sensitivity read from the settings controller, which is re-read whenever settings change while
 * the pad is enabled. Drag events stop firing while the finger rests, so Update zeroes the axes
 * once no drag has been seen for more than two rendered frames.
 */
using SimpleUI;
using UnityEngine;
using UnityEngine.EventSystems;


namespace CustomInput
{
    public class CustomTouchPad : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField] private string _horAxisName = "Mouse X";
        [SerializeField] private string _vertAxisName = "Mouse Y";
        [SerializeField, Range(0.01f, 0.3f)] private float _sensetivity = 0.15f;

        private CustomAxis _vertAxis;
        private CustomAxis _horAxis;
        private Camera _currentEventCamera;

        private int _lastDragFrameNumber;
        private bool _isCurrentlyTweaking;

        private float _settingsSens;

        private void Awake()
        {
            _vertAxis = new CustomAxis(_vertAxisName);
            _horAxis = new CustomAxis(_horAxisName);
            CustomAxis.AllAxis[_vertAxisName] = _vertAxis;
            CustomAxis.AllAxis[_horAxisName] = _horAxis;
        }

        private void OnEnable()
        {
            Core.Settings.SettingsController.onSettingsUpdated += ChangeSensetivity;
            ChangeSensetivity();
        }

        private void ChangeSensetivity()
        {
            _settingsSens = Core.Settings.SettingsController.GetSettingsByType(Core.Settings.SettingsController.SettingsType.Sensetivity);
        }


        private void OnDisable()
        {
            _horAxis.Value = 0;
            _vertAxis.Value = 0;
            // Unsubscribing here pairs with the subscription in OnEnable, so the static event
            // keeps no handler of a disabled pad.
            Core.Settings.SettingsController.onSettingsUpdated -= ChangeSensetivity;
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            _isCurrentlyTweaking = true;
            // The press event is passed through OnDrag, so the axes and the last drag frame
            // reflect the touch-down at once.
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Example: a 10-pixel horizontal delta with sensitivity 0.15 and a settings value of 1
            // gives 10 * 0.15 * 1 / 5 = 0.3.
            _horAxis.Value = eventData.delta.x * _sensetivity * _settingsSens / 5;
            _vertAxis.Value = eventData.delta.y * _sensetivity * _settingsSens / 5;
            _lastDragFrameNumber = Time.renderedFrameCount;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isCurrentlyTweaking = false;
            _horAxis.Value = 0;
            _vertAxis.Value = 0;
        }

        private void Update()
        {
            // Example: with the last drag at frame 100, the axes are zeroed at frame 103, since
            // 100 < 103 - 2.
            if (_isCurrentlyTweaking && _lastDragFrameNumber < Time.renderedFrameCount - 2)
            {
                _horAxis.Value = 0;
                _vertAxis.Value = 0;       
            }
        }
    }
}
