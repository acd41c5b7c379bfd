/*
 * Swaps a UI Text's original content for its translation. The text present at startup is kept as a
 * lookup key, and the label is translated again whenever GameLocalization raises its change event
 * while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizedLabel : MonoBehaviour
    {
        [SerializeField] private Text _tmLabel;
        [SerializeField] private Text _uLabel;

        private string _cachedKey;

        void Start()
        {
            CacheKey();
        }

        /// <summary>
        /// When both fields resolve, the key comes from _uLabel because it is read second.
        /// </summary>
        public void CacheKey()
        {
            if (_tmLabel == null)
                _tmLabel = GetComponent<Text>();

            if (_tmLabel != null)
                _cachedKey = _tmLabel.text;

            if (_uLabel == null)
                _uLabel = GetComponent<Text>();

            if (_uLabel != null)
                _cachedKey = _uLabel.text;

            Localize();
        }

        /// <summary>
        /// OnEnable runs before Start, so this first call finds no key yet and does nothing.
        /// </summary>
        private void OnEnable()
        {
            GameLocalization.OnLocalizationChanged += OnLanguageChanged;
            OnLanguageChanged();
        }

        private void OnDisable()
        {
            GameLocalization.OnLocalizationChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            Localize();
        }

        public void Localize()
        {
            if (_cachedKey == null)
                return;

            string value = GameLocalization.Localize(_cachedKey);

            if (_tmLabel != null)
            {
                // Literal backslash-n pairs become line breaks, and value is reused below, so
                // _uLabel also gets the converted text.
                value = value.Replace("\\n", "\n");
                _tmLabel.text = value;
            }

            if (_uLabel != null)
            {
                _uLabel.text = value;
            }
        }
    }
}
