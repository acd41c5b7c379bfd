/*
 * An on-screen UI button that registers itself in a static dictionary under its serialized name.
 * It tracks held state and records the frame of each pointer down and up, then reports held,
 * just-pressed and just-released states from those frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CustomInput
{
    public class CustomButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public static Dictionary<string, CustomButton> AllButtons = new Dictionary<string, CustomButton>();
        
        [SerializeField] private string _name;
        
        private int _lastPressedFrame = -1;
        private int _lastReleasedFrame = -1;
        private bool _isPressed;
        
        private void Awake()
        {
            // A later button with the same name replaces the earlier entry.
            AllButtons[_name] = this;
        }

        private void OnDisable()
        {
            SetDefault();
        }

        public bool GetButtonDown()
        {
            // True only on the frame after Press. If the press came at frame 10, this is true when
            // Time.frameCount is 11, so a query in the pressing frame itself sees false.
            return _lastPressedFrame != -1 && (_lastPressedFrame - Time.frameCount == -1);
        }
        
        public bool GetButton() =>
            _isPressed;

        public bool GetButtonUp()
        {
            // Uses the same one-frame-later rule as GetButtonDown, applied to the release frame.
            return _lastReleasedFrame != -1 && (_lastReleasedFrame == Time.frameCount - 1);
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            Release();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Press();
        }

        public void Press()
        {
            _isPressed = true;
            _lastPressedFrame = Time.frameCount;
        }

        public void Release()
        {
            _isPressed = false;
            _lastReleasedFrame = Time.frameCount;
        }

        /// <summary>
        /// Called on disable. It clears the held flag and the release marker but leaves
        /// _lastPressedFrame as it was.
        /// </summary>
        public void SetDefault()
        {
            _isPressed = false;
            _lastReleasedFrame = -1;
        }
    }
}
