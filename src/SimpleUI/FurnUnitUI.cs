/*
 * Holds the widgets of one list entry: an icon set by Init, a Toggle handed out through GetToggle,
 * a count label, and a string id that callers store and read back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SimpleUI
{
    public class FurnUnitUI : MonoBehaviour
    {
        [SerializeField] private Image _mainIcon;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TextMeshProUGUI _textMeshPro;
        private string _id;
        public void SetCount(int count)
        {
            // Counts of 1 or less show nothing, so 0 and 1 both leave the label empty, while 5
            // shows "5".
            _textMeshPro.text = count <= 1 ? string.Empty : count.ToString();
        }

        public void SetID(string id)
        {
            _id = id;
        }

        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
        
        public string GetID()
        {
            return _id;
        }
        
        public void Init(Sprite mainIcon)
        {
            _mainIcon.sprite = mainIcon;
        }

        public Toggle GetToggle()
        {
            return _toggle;
        }
    }
}
