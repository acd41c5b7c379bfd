/*
 * HUD row for one quest condition, showing the localized condition text and a have/needed counter.
 * Once the goal is met, it shows a cross and the completion color instead. It can also play a
 * one-time _slider sweep, after which the row moves to the end of its parent. SetCondition may be
 * called repeatedly; _alreadyCompleted stops the sweep from playing again after it has finished
 * once.
 */
using System.Collections;
using static ConcreteSharedLogic.Modules.QuestModule;
using ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestConditionHUD : MonoBehaviour
{
    public int ConditionId;
    [SerializeField] 
    private Text _condText;
    [SerializeField] 
    private TextMeshProUGUI _counterText;
    [SerializeField] 
    private TextMeshProUGUI _dotText;
    [SerializeField]
    private Image _crossImage;
    [SerializeField]
    private Image _uiEffectImage;
    [SerializeField]
    private Material _uiEffectMaterial;
    [SerializeField] 
    private Color _completeColor;

    private bool _alreadyCompleted;
    
    public void SetCondition(int counterHave, int counterTo, QuestConditionObj condition, bool startEffect = false)
    {
        _crossImage.enabled = counterHave >= counterTo;
        _counterText.enabled = counterHave < counterTo;

        if (counterHave >= counterTo)
        {
            // The count is capped at the goal, so 7 of 5 becomes 5/5, though the counter text is
            // hidden in this case.
            counterHave = counterTo;
            
            _condText.color = _completeColor;
            _dotText.color = _completeColor;
        }
        _condText.text = GameLocalization.Localize(condition.ConditionInfo) ?? "";
        _counterText.text = $"{counterHave}/{counterTo}";
        // Each call replaces the image material with a fresh copy at _slider 0, so the effect
        // starts from an unfilled state.
        _uiEffectImage.material = new Material(_uiEffectMaterial);
        _uiEffectImage.material.SetFloat("_slider", 0);

        if (startEffect && !_alreadyCompleted)
        {
            // StartCoroutine needs an active object, so an inactive row skips the sweep and stays
            // not completed, letting a later call play it.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowEffect());
            }
        }
    }

    private IEnumerator ShowEffect()
    {
        float effectFiller = 0;
        while (effectFiller <= 1.5f)
        {
            effectFiller += Time.deltaTime;
            _uiEffectImage.material.SetFloat("_slider", effectFiller);
            // Each rendered frame advances the slider once, by that frame's deltaTime.
            yield return new WaitForEndOfFrame();
        }
        
        transform.SetAsLastSibling();
        _alreadyCompleted = true;
    }
}
