/*
 * Shows one ingredient of a recipe: its icon and an owned/needed count, coloured by whether the
 * player has enough. A null model hides the label and icon.
 */
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    public class RecipeElement : MonoBehaviour
    {
        [SerializeField] private Image _itemImage;
        [SerializeField] private TextMeshProUGUI _countLabel;
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _errorColor;
        private RecipeElementModel _model;

        public void SetModel(RecipeElementModel model)
        {
            _model = model;
            Draw();
        }

        private void Draw()
        {
            _countLabel.gameObject.SetActive(_model != null);
            _itemImage.gameObject.SetActive(_model != null);

            if (_model != null)
            {
                // One HintTouchHandler is added on the first draw with a model and reused by later
                // SetModel calls.
                var hintHandler = GetComponent<HintTouchHandler>();
                if (hintHandler == null)
                    hintHandler = gameObject.AddComponent<HintTouchHandler>();
                hintHandler.Setup(_model.Item);
                // Example: owned 2, needed 3 gives "2" in the error color followed by "/3" in the
                // default color. With owned 3 or more, both parts use the default color.
                var textColor = _model.OwnedCount >= _model.NeededCount ? _defaultColor : _errorColor;
                _countLabel.text = $"<color=#{ColorUtility.ToHtmlStringRGBA(textColor)}>{_model.OwnedCount}<color=#{ColorUtility.ToHtmlStringRGBA(_defaultColor)}>/{_model.NeededCount}";
                _itemImage.sprite = _model.Item.LoadIcon();
            }
        }
    }

    /// <summary>
    /// Data for one ingredient row; OwnedCount is compared against NeededCount.
    /// </summary>
    public sealed class RecipeElementModel
    {
        public GameItem Item;
        public int OwnedCount;
        public int NeededCount;
    }
}
