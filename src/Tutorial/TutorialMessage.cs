/*
 * Shows a tutorial text bubble at a given position and sizes its background to the rendered text
 * plus padding. While the SettingsUI from SimpleUI is active, Update hides the bubble every frame.
 * It stays hidden after settings close until Show is called again.
 */
using SimpleUI;
using TMPro;
using UnityEngine;

namespace Tutorial
{
    public class TutorialMessage : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textMeshPro;
        [SerializeField] private float _addedWidth = 25f;
        [SerializeField] private float _addedHeight = 25f;
        [SerializeField] private RectTransform _background;
        [SerializeField] private RectTransform _mainParent;

        private void Update()
        {
            if (SimpleUI.SimpleUI.Instance.GetOrCreate<SettingsUI>().gameObject.activeInHierarchy)
                _mainParent.gameObject.SetActive(false);
        }

        public void Show(string text, Vector3 pos)
        {
            _mainParent.gameObject.SetActive(true);
            _mainParent.position = pos;

            _textMeshPro.text = text;
            // Makes renderedWidth and renderedHeight reflect the new text right away; without it,
            // the background would take the previous text's size. For example, text 200 wide with
            // default padding gives a background 225 wide.
            _textMeshPro.ForceMeshUpdate();
            _background.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal, _textMeshPro.renderedWidth + _addedWidth);
            _background.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical, _textMeshPro.renderedHeight + _addedHeight);
        }

        public void Hide() => _mainParent.gameObject.SetActive(false);
    }
}
