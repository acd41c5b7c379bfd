/*
 * Fills a build-menu entry with its main icon and one cloned resource window per resource cost,
 * and gives callers access to its toggle.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class BuildUnitUI : MonoBehaviour
    {
        [SerializeField] 
        private Image _mainIcon;
        [SerializeField] 
        private GameObject _resWindow;
        [SerializeField] 
        private Toggle _toggle;

        public void Init(Sprite mainIcon, Dictionary<string,int> resources)
        {
            _mainIcon.sprite = mainIcon;

            foreach (var res in resources)
            {
                // Copies go under the template's own parent with worldPositionStays false, so they
                // fit the layout; the template itself is left as it is.
                var resWindowCopy = Instantiate(_resWindow, _resWindow.transform.parent, false);
                resWindowCopy.SetActive(true);
                // Each key must name a GameItem definition; the amount is turned into text through
                // IntToStringCacher.
                resWindowCopy.GetComponentInChildren<Image>().sprite = Definitions.Get<GameItem>(res.Key).LoadIcon();
                resWindowCopy.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = IntToStringCacher.GetString(res.Value);
            }
        }

        public Toggle GetToggle()
        {
            return _toggle;
        }
    }
}
