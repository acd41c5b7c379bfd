/*
 * Fills a quest-condition row with its icon, localized text and a colored have/needed counter. It
 * also sets up the row's hint button with the condition and this row's GameObject.
 */
using ConcreteSharedLogic.Modules;
using static ConcreteSharedLogic.Modules.QuestModule;
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestConditionUI : MonoBehaviour
{
    [SerializeField] 
    private Text _condText;
    [SerializeField] 
    private TextMeshProUGUI _counterText;
    [SerializeField]
    private QuestHintTouchHandler _tipButton;
    [SerializeField]
    private Image _condImage;
    [SerializeField]
    private bool _isOnHud;
    
    public void SetCondition(int counterHave, QuestConditionObj condition)
    {
        // The have count is red until it reaches condition.Counter, then white and capped at the
        // goal; for example, 3 of 5 renders a red 3 followed by a light-tinted /5.
        var htmlColorCode = "<color=#FF0000>";
        if (counterHave >= condition.Counter)
        {
            htmlColorCode = "<color=#FFFFFF>";
            counterHave = condition.Counter;
        }

        var sprite = GameItem.LoadIcon(condition.IconName);
        // The icon is loaded in either case but only assigned when the row is not on the HUD.
        if (!_isOnHud)
        {
            _condImage.sprite = sprite;
        }
        _condText.text = GameLocalization.Localize(condition.ConditionInfo) + " ";
        _counterText.text = $"{htmlColorCode}{counterHave}<color=#E2DBC8>/{condition.Counter}";
        _tipButton.Setup(condition, gameObject);
    }
}
