/*
 * Shows an item hint as soon as the element is pressed and hides it on release. The hint is
 * anchored at this object's transform position rather than the pointer, with a background alpha
 * set through Setup.
 */
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    public class ImmediateHintTouch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private GameItem _item;

        private float _backgroundAlpha = 0.6f;

        public void Setup(GameItem item, float backgroundAlpha=0.6f)
        {
            _item = item;
            _backgroundAlpha = backgroundAlpha;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses before Setup has given an item do nothing.
            if (_item == null) return;
            HintView.ShowFor(_item, transform.position, _backgroundAlpha);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }
    }
}
