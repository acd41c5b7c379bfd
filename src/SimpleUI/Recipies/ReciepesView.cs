/*
 * Popup that lists every recipe belonging to one factory ID and grows its background to fit. On
 * the first ShowWithFabriques call, Init groups every FabriqueReciepes definition by FactoryID and
 * records the background's original size and position. Each later call clears the old rows, resets
 * the background, instantiates a row per recipe, and enlarges the background for at most the first
 * _expandBackgroundCounter rows before showing the view. The modal blocker and close button both
 * just deactivate this object.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Recipies
{
    public class ReciepesView : MonoBehaviour
    {
        [SerializeField]
        private Button _modalBlocker;
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private OneReciepeView _reciepeView;
        [SerializeField]
        private RectTransform _backgroundRectTransform;
        [SerializeField]
        private Transform _contentParent;

        /// <summary>
        /// Built once in Init. Each factory ID maps to its recipes in the order Definitions.GetAll
        /// returns them.
        /// </summary>
        private Dictionary<string, List<FabriqueReciepes>> _reciepesByFabrique;
        private Vector2 _startPos;
        private Vector2 _startSize;

        /// <summary>
        /// Guards the lazy Init so listeners are added and definitions grouped only once, on first
        /// use rather than in Awake or Start.
        /// </summary>
        private bool _inited;

        private void Init()
        {
            _modalBlocker.onClick.AddListener(() => gameObject.SetActive(false));
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
            var fab = Definitions.GetAll<FabriqueReciepes>().ToList();

            _reciepesByFabrique = new Dictionary<string, List<FabriqueReciepes>>();

            // Groups the recipes by factory: any ID not seen yet gets a new empty list before the
            // recipe is appended.
            foreach (var reciepe in fab)
            {
                if (!_reciepesByFabrique.ContainsKey(reciepe.FactoryID))
                {
                    _reciepesByFabrique.Add(reciepe.FactoryID, new List<FabriqueReciepes>());
                }
                _reciepesByFabrique[reciepe.FactoryID].Add(reciepe);
            }
            // Baseline captured before any expansion. Every show resets to these values, so the
            // growth does not accumulate across calls.
            _startSize = _backgroundRectTransform.sizeDelta;
            _startPos = _backgroundRectTransform.anchoredPosition;
            _inited = true;
        }

        /// <summary>
        /// Cap on how many rows enlarge the background; the fifth and later rows are added without
        /// any further growth.
        /// </summary>
        private int _expandBackgroundCounter = 4;
        public void ShowWithFabriques(string fabriqueId)
        {
            if (!_inited)
            {
                Init();
            }
            // Walks the children from last to first while destroying them. Unity only destroys
            // objects at the end of the frame, so the old rows still exist while the new ones are
            // added.
            for (var i = _contentParent.childCount - 1; i >= 0; i--)
            {
                Destroy(_contentParent.GetChild(i).gameObject);
            }

            // The Dictionary indexer throws KeyNotFoundException for a factory ID that has no
            // recipes.
            var reciepesInFabrique = _reciepesByFabrique[fabriqueId];
            var scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            var yOffset = _contentParent.GetComponent<GridLayoutGroup>().cellSize.y;
            var scale = _contentParent.transform.lossyScale;

            // One row's height in world units: the grid cell height times the content's lossy
            // scale.
            var offset =  yOffset * scale.y;
            _backgroundRectTransform.sizeDelta = _startSize;
            _backgroundRectTransform.anchoredPosition = _startPos;
            var expander = 0;
            foreach (var reciepe in reciepesInFabrique)
            {
                var newReciepe = Instantiate(_reciepeView, _contentParent, worldPositionStays: false);
                // Each of the first four rows adds offset/scaleFactor to the height and moves the
                // background down by a quarter of that. For example, with cell height 100, lossy
                // scale 1 and canvas scale factor 2, each row adds 50 in height and 12.5 downward,
                // so four or more rows give +200 and -50.
                if (expander < _expandBackgroundCounter)
                {
                    _backgroundRectTransform.sizeDelta += new Vector2(0, offset / scaleFactor);
                    _backgroundRectTransform.anchoredPosition -= new Vector2(0, offset / 4f / scaleFactor);
                    expander++;
                }
                newReciepe.Setup(reciepe);
            }

            SimpleUI.Instance.Show<ReciepesView>();
        }
    }
}
