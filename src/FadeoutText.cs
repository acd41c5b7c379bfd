/*
 * Shows a message at full opacity and then lowers the CanvasGroup alpha by _speed per second until
 * it reaches zero, when the object is deactivated and the fade stops.
 */
using TMPro;
using UnityEngine;

public class FadeOutText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;

    private bool _startFade;

    [SerializeField]
    [Range(0.01f, 2f)]
    private float _speed;

    private CanvasGroup _canvasGroup;

    public void ShowAndFadeText(string text)
    {
        _text.text = text;
        // Update reads the CanvasGroup only while _startFade is set, and that flag is set only
        // after this lookup.
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 1f;
        _startFade = true;
    }

    private void Update()
    {
        if (_startFade)
        {
            // At a _speed of 0.5, alpha falls from 1 to 0 in about 2 seconds.
            _canvasGroup.alpha -= Time.deltaTime * _speed;
            if (_canvasGroup.alpha <= 0f)
            {
                gameObject.SetActive(false);
                _startFade = false;
            }
        }
    }
}
