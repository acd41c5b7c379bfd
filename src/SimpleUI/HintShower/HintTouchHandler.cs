/*
 * Turns a press held on an item into a hint. A pointer down records where it landed, and Update
 * counts time while the press lasts. Once 0.3 seconds pass, the hint opens at that point.
 * Releasing the element or leaving it closes the hint.
 */
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    public class HintTouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        /// <summary>
        /// Seconds a press must last before the hint opens.
        /// </summary>
        private const float _triggerTime = 0.3f;

        private GameItem _item;
        private bool _isDown;
        private Vector2 _positionDown;
        private float _timeDown;

        public void Setup(GameItem item)
        {
            _item = item;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _isDown = true;
            _positionDown = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isDown = false;
            HintView.Hide();
        }

        private void Update()
        {
            if (_item != null && _isDown)
            {
                _timeDown += Time.deltaTime;
                // Both flags are cleared after showing, so the hint opens once per press rather
                // than on every later frame.
                if (_timeDown >= _triggerTime)
                {
                    HintView.ShowFor(_item, _positionDown);
                    _timeDown = 0f;
                    _isDown = false;
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isDown = false;
            HintView.Hide();
        }
    }
}
