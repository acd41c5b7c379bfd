/*
 * Builds a floating tooltip for a game item and places it on screen, using a single shared view.
 * ShowFor fetches or creates the view through SimpleUI and writes the localized upper-case name.
 * It sizes the width to the title, appends stat lines that depend on the item's type, and sizes
 * the height to the finished description. It then picks a placement around the touch point that
 * keeps the box on screen. The legacy Text fields hold the composed strings, which are copied into
 * the TextMeshPro fields that get measured; Hide hands the view back to SimpleUI for destruction.
 */
using System.Text;
using ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.HintShower
{
    public class HintView : MonoBehaviour
    {
        /// <summary>
        /// Shared view used by every static call; it is compared with Unity's overloaded ==, so a
        /// destroyed view also reads as null and gets created again.
        /// </summary>
        private static HintView _instance;

        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private Text _titleText2;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Text _descriptionText2;
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private float _minSizeX = 315f;
        /// <summary>
        /// Gap kept between the touch point and the box, a tenth of the screen height read when the
        /// type initializes.
        /// </summary>
        private static float SizeDeltaPosX = Screen.height / 10f;
        private static float SizeDeltaPosY = Screen.height / 10f;
        private const string ParamFormat = "{0} : {1}";
        private static float CachedYToScale;

        /// <summary>
        /// Where the box goes relative to the touch point: Top is the default, and Left or Right
        /// are used only when the box would overflow the top of the screen.
        /// </summary>
        private enum ShowVariant
        {
            Left,
            Right,
            Top,
        }

        public static void ShowFor(GameItem item, Vector2 position, float backgroundAlpha = 0.6f)
        {
            var cachedPosition = position;
            var forAwake = false;

            // When the view is created on this call, forAwake makes the method run once more at
            // the end with the original position; the second call finds an existing instance, so
            // the recursion goes only one level deep.
            if (_instance == null)
            {
                _instance = SimpleUI.Instance.GetOrCreate<HintView>();
                forAwake = true;
            }

            SimpleUI.Instance.Show<HintView>();

            var color = SimpleUI.Instance.Get<HintView>()._backgroundImage.color;
            color.a = backgroundAlpha;
            SimpleUI.Instance.Get<HintView>()._backgroundImage.color = color;

            _instance._titleText.ForceMeshUpdate();
            _instance._descriptionText.ForceMeshUpdate();
            _instance._titleText2.text = GameLocalization.Localize(item.GetNameKey()).ToUpperInvariant();
            _instance._titleText.text = _instance._titleText2.text;
            
            var titleRect = _instance._titleText.GetComponent<RectTransform>();
            
            _instance._titleText.ForceMeshUpdate();
            _instance._descriptionText.ForceMeshUpdate();

            // Width is the title text width (twice the mesh bounds' half-extent) plus the title's
            // left and right insets, never below _minSizeX. For example, extents.x 100 with insets
            // 20 and 20 gives 240, which is raised to the default 315.
            var fromSide = Mathf.Abs(titleRect.offsetMin.x);
            var fromOthherSide = Mathf.Abs(titleRect.offsetMax.x);
            var fromSides = fromSide + fromOthherSide;

            var widthX = _instance._titleText.bounds.extents.x * 2f +
                         fromSides;

            if (widthX < _instance._minSizeX)
            {
                widthX = _instance._minSizeX;
            }

            var cachedSize = _instance.GetComponent<RectTransform>().sizeDelta;
            _instance.GetComponent<RectTransform>().sizeDelta = new Vector2(widthX, cachedSize.y);

            _instance._descriptionText2.text = GameLocalization.Localize(item.GetDescriptionKey());
            var descriptionRect = _instance._descriptionText.GetComponent<RectTransform>();

            // Each stat line is added only when its value is nonzero; the two leading blank lines
            // separate the stats from the description text.
            if (item is Consumables)
            {
                var sbc = new StringBuilder();
                sbc.AppendLine();
                sbc.AppendLine();
                var cItem = item as Consumables;
                if (cItem.Thirst != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("thirst_key"), cItem.Thirst);
                    sbc.AppendLine();
                }

                if (cItem.Hunger != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("hunger_key"), cItem.Hunger);
                    sbc.AppendLine();
                }

                if (cItem.Health != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("health_key"), cItem.Health);
                }

                _instance._descriptionText2.text += sbc.ToString();
            }
            else if (item is ArmorDef)
            {
                var sbc = new StringBuilder();
                sbc.AppendLine();
                sbc.AppendLine();
                var aItem = item as ArmorDef;
                if (aItem.MoveSpeed != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("move_speed_key"), aItem.MoveSpeed);
                    sbc.AppendLine();
                }

                if (aItem.Armor != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("armor_key"), aItem.Armor);
                }

                _instance._descriptionText2.text += sbc.ToString();
            }
            else if (item is ToolsGameItem)
            {
                var sbc = new StringBuilder();
                sbc.AppendLine();
                sbc.AppendLine();
                var tItem = item as ToolsGameItem;
                if (tItem.Damage != 0)
                {
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("damage_key"), tItem.Damage);
                    sbc.AppendLine();
                }

                if (tItem.Ats != 0)
                {
                    // Ats is shown inverted with one decimal, so Ats 0.5 shows as 2.0.
                    sbc.AppendFormat(ParamFormat, GameLocalization.Localize("ats_key"), (1 / tItem.Ats).ToString("F1"));
                }

                _instance._descriptionText2.text += sbc.ToString();
            }

            _instance._descriptionText.text = _instance._descriptionText2.text;
            _instance._descriptionText.ForceMeshUpdate();

            var fromTop = Mathf.Abs(descriptionRect.offsetMin.y);
            var fromOthherTop = Mathf.Abs(descriptionRect.offsetMax.y);
            var fromTops = fromTop + fromOthherTop;
            // Height is the description's top and bottom insets plus the rendered description
            // height plus the rect found by GetComponentInParent. That call checks the title's own
            // object first, so it returns the title rect.
            var heightY = fromTops +
                          _instance._descriptionText.bounds.extents.y * 2f +
                          titleRect.GetComponentInParent<RectTransform>().rect.height;
            var sizeDelta = new Vector2(widthX, heightY);
            _instance.transform.gameObject.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            var showVariant = ShowVariant.Top;

            // Example on a 1080-high screen (gap 108): a touch at y 900 with a 200-high box gives
            // 900 + 200 + 108 = 1208, which is over 1080, so the box goes beside the touch. It
            // goes to the left when x is past the screen's middle and to the right otherwise.
            if (position.y + sizeDelta.y + SizeDeltaPosY > Screen.height)
            {
                showVariant = position.x > Screen.width / 2f ? ShowVariant.Left : ShowVariant.Right;
            }

            switch (showVariant)
            {
                case ShowVariant.Left:
                    // Side placement moves the centre sideways by half a box width plus the gap
                    // and pins the box's top edge to the top of the screen.
                    position.x -= sizeDelta.x / 2f + SizeDeltaPosX;
                    position.y = Screen.height - sizeDelta.y / 2f;
                    break;
                case ShowVariant.Right:
                    position.x += sizeDelta.x / 2f + SizeDeltaPosX;
                    position.y = Screen.height - sizeDelta.y / 2f;
                    break;
                case ShowVariant.Top:
                    // Top placement lifts the centre above the touch and shifts x so both edges
                    // stay on screen. With x 50 and width 315, the left edge would be at -107.5,
                    // so x becomes 157.5.
                    position.y += sizeDelta.y / 2f + SizeDeltaPosY;
                    if ((position.x - sizeDelta.x / 2f) < 0)
                    {
                        position.x += (sizeDelta.x / 2f - position.x);
                    }
                    else if (position.x + sizeDelta.x / 2f > Screen.width)
                    {
                        position.x -= (position.x + sizeDelta.x / 2f - Screen.width);
                    }

                    break;
            }

            _instance.transform.position = position;


            if (forAwake)
            {
                ShowFor(item, cachedPosition, backgroundAlpha);
            }
        }

        public static void Hide()
        {
            SimpleUI.Instance.Destroy<HintView>();
        }
    }
}
