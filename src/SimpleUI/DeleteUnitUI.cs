/*
 * Shows the icon and label of the object picked for deletion, starting with no icon and a
 * localized not-selected label.
 */
using DarkTonic.MasterAudio;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class DeleteUnitUI : MonoBehaviour
    {
        [SerializeField] private Image _mainIcon;
        [SerializeField] private TextMeshProUGUI _textLabel;

        private void Start()
        {
            Init(null, GameLocalization.Localize("delete_object_not_selected_key"));
        }

        public void Init(Sprite icon, string label)
        {
            _mainIcon.sprite = icon;
            // A null icon is hidden by making the image fully transparent, not by disabling it.
            _mainIcon.color = icon != null ? Color.white : Color.clear;
            _textLabel.text = label;
        }
    }
}
