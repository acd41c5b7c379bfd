/*
 * Fades a full-screen image either to black or from black to clear over a given time, then calls a
 * completion action once. Show stores the settings and activates the object. Update advances a
 * normalized timer and stops once it passes 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

namespace SimpleUI
{
    public class FadeView : MonoBehaviour
    {
        [SerializeField] private Image _fadeImage;

        /// <summary>
        /// Length of the fade in seconds. The timer grows by deltaTime divided by this value, so 2
        /// gives a two-second fade.
        /// </summary>
        private float _fadeTime = 1f;

        private float _currentTimer = 0;
        private bool _fadeCompleted = true;
        private FadeType _currentFadeType;
        private Action _onEndAction;

        private Color _startColor;

        public void Show(float duration, Action onEndAction, FadeType fadeType)
        {
            _currentFadeType = fadeType;

            // A fade in starts from the image's current colour, so a half-faded image carries on
            // to black from there; a fade out always starts at opaque black.
            _startColor = _fadeImage.color;
            _onEndAction = onEndAction;

            _currentTimer = 0;
            _fadeTime = duration;
            _fadeCompleted = false;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (!_fadeCompleted)
            {
                _currentTimer += Time.deltaTime / _fadeTime;

                switch (_currentFadeType)
                {
                    case FadeType.FadeIn:
                        _fadeImage.color = Color.Lerp(_startColor, Color.black, _currentTimer);
                        break;
                    case FadeType.FadeOut:
                        _fadeImage.color = Color.Lerp(Color.black, Color.clear, _currentTimer);
                        break;
                }

                // Color.Lerp clamps past 1, so the frame that ends the fade shows the final
                // colour. The action runs on that frame, and the object stays active afterward.
                if (_currentTimer > 1)
                {
                    _onEndAction.Invoke();
                    _fadeCompleted = true;
                }
            }
        }

        public enum FadeType
        {
            FadeIn,
            FadeOut
        }
    }
}
