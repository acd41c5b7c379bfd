/*
 * Shows the player's level and an animated XP bar fed by the shared-logic ExperienceModule. While
 * enabled, it listens for XPUpdateEvent. Each update or re-enable runs SetIndicator, which
 * restarts the bar fill and a fading "+ amount" label. The running coroutines are kept in fields
 * so a new update can stop them before starting its own.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XPIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private Image _mainFiller;
    [SerializeField]
    private Image _secondFiller;
    [SerializeField]
    private TextMeshProUGUI _levelUpText;
    [SerializeField]
    private TextMeshProUGUI _infoText;
    [SerializeField]
    private Color _startColor;
    string _lvl = "Lvl. ";

    private ExperienceModule _sharedLogicXP;
    private IEnumerator _filling;
    private IEnumerator _changeColorInfo;
    private IEnumerator _changeColorLevelUp;
    /// <summary>
    /// XP recorded at the previous update; it starts at 0, so the first SetIndicator shows the
    /// whole current XP as a gain.
    /// </summary>
    private float _oldXP;

    void Awake()
    {
        _sharedLogicXP = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
    }

    void OnEnable()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<XPUpdateEvent>(XPUpdateHandler);
        SetIndicator();
    }

    void OnDisable()
    {
        // Pairs with OnEnable, so a disabled indicator gets no events and enabling it again does
        // not add a second subscription.
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<XPUpdateEvent>(XPUpdateHandler);
    }

    private void XPUpdateHandler(XPUpdateEvent eventData)
    {
        SetIndicator();
    }

    void SetIndicator()
    {
        var currentLevel = _sharedLogicXP.GetLvl();

        _text.text = _lvl + _sharedLogicXP.GetLvl();

        // When ExpToNextLvl returns -1, the bar is filled completely and the gain label is left
        // unchanged.
        if (_sharedLogicXP.ExpToNextLvl() == -1)
        {
            if(_filling != null)
                StopCoroutine(_filling);
            _filling = FillValue(1, 1);
            StartCoroutine(_filling);
            return;
        }

        var xpDiff = _sharedLogicXP.GetXP() - _sharedLogicXP.XpForLevel(currentLevel);
        var xpRange = _sharedLogicXP.ExpToNextLvl() - _sharedLogicXP.XpForLevel(currentLevel);
        // The share of the current level's range already earned: XP equal to XpForLevel(level)
        // gives 0, and XP equal to ExpToNextLvl gives 1.
        var fillingValue = xpDiff / xpRange;
        if (_filling != null)
            StopCoroutine(_filling);
        _filling = FillValue(fillingValue, 1);
        StartCoroutine(_filling);

        if (_changeColorInfo != null)
            StopCoroutine(_changeColorInfo);
        var takenXPAmount = _sharedLogicXP.GetXP() - _oldXP;
        _changeColorInfo = ChangeColor(_infoText, takenXPAmount > 0 ? "+ " + takenXPAmount : string.Empty, 2);
        _oldXP = _sharedLogicXP.GetXP();
        StartCoroutine(_changeColorInfo);
    }

    IEnumerator ChangeColor(TextMeshProUGUI textMeshPro, string text, float fillingTime)
    {
        var time = 0f;
        textMeshPro.color = _startColor;
        textMeshPro.text = text;
        while (time <= fillingTime)
        {
            time += Time.deltaTime;
            textMeshPro.color = Color.Lerp(_startColor, Color.clear, (time) / fillingTime);
            yield return null;
        }
    }

    IEnumerator FillValue(float value, float fillingTime)
    {
        var time = 0f;
        var startAmmountMain = _mainFiller.fillAmount;
        var startAmmountSecond = _secondFiller.fillAmount;
        while (time <= fillingTime)
        {
            time += Time.deltaTime;
            _mainFiller.fillAmount = Mathf.Lerp(startAmmountMain, value, (time) / fillingTime);
            // Mathf.Lerp clamps its factor, so the second bar, driven five times faster, reaches
            // the target after a fifth of fillingTime (0.2 s here) and holds there while the main
            // bar catches up.
            _secondFiller.fillAmount = Mathf.Lerp(startAmmountSecond, value, 5 * (time) / fillingTime);
            yield return null;
        }
    }
}
