/*
 * One reward entry: an item icon and its count. Holding a pointer on it shows a hint for the item,
 * and releasing the pointer hides the hint.
 */
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SimpleUI.Reward
{
    public class RewardItemVsCount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private TextMeshProUGUI _count;

        /// <summary>
        /// Stays null until Setup runs, so a press before setup shows no hint.
        /// </summary>
        private GameItem _currItem;

        public void Setup(GameItem item, int count)
        {
            _currItem = item;
            _icon.sprite = item.LoadIcon();
            _count.text = count.ToString();
        }

        /// <summary>
        /// The hint is anchored at this element's world position, and the third argument is 1f.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_currItem != null)
            {
                HintView.ShowFor(_currItem, transform.position, 1f);
            }
        }

        /// <summary>
        /// Hides the hint on every release, even if OnPointerDown showed nothing.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }
    }
}
