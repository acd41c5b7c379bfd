/*
 * Uses DOTween to fade a notification's label, icon and background in, hold them, and fade them
 * out while the moved transform slides to its local origin. Each fade tween uses the GameObject as
 * its id, so DOTween.Kill(gameObject) in Show and Cancel stops every fade at once. IsShowing stays
 * true from Show until the background fade-out completes or Cancel runs.
 */
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace SimpleUI {
    public class NotificationView : MonoBehaviour {

        [SerializeField] private Transform _transformToMove;

        [SerializeField] private Text _label;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _bgImage;

        [SerializeField, Range(0f, 1f)] private float _labelShowedAlpha;
        [SerializeField, Range(0f, 1f)] private float _bgImageShowedAlpha;
        [SerializeField, Range(0f, 1f)] private float _iconShowedAlpha;

        public bool IsShowing { get; private set; }

        private void Awake()
        {
            SetDefaultSettings();
            // Views start hidden and fully transparent until Show is called.
            gameObject.SetActive(false);
        }

        private void SetDefaultSettings()
        {
            // Only alpha is reset, so the RGB colours set in the editor are kept.
            _label.color = new Color(_label.color.r, _label.color.g, _label.color.b, 0f);
            _bgImage.color = new Color(_bgImage.color.r, _bgImage.color.g, _bgImage.color.b, 0f);
            _icon.color = new Color(_icon.color.r, _icon.color.g, _icon.color.b, 0f);
            if(_transformToMove == null) {
                _transformToMove = transform;
            }
        }

        public void Show(NotificationViewData data, string text, Sprite icon = null)
        {
            gameObject.SetActive(true);

            // Killing the tweens first lets Show restart a view that is still showing without old
            // fades overriding the new ones.
            DOTween.Kill(gameObject);

            if(_label == null) {
                _label = transform.Find("Text").GetComponent<Text>();
            }
            _label.text = text;
            SetDefaultSettings();
            IsShowing = true;
            _icon.sprite = icon;
            _icon.gameObject.SetActive(icon != null);
            // The slide starts at the data's start position and moves to zero over MovementTime.
            _transformToMove.localPosition = data.MovementStartPos;

            DOTween.ToAlpha(() => _label.color, value => _label.color = value, _labelShowedAlpha, data.ShowTime).SetId(gameObject);
            DOTween.ToAlpha(() => _bgImage.color, value => _bgImage.color = value, _bgImageShowedAlpha, data.ShowTime).SetId(gameObject);
            DOTween.ToAlpha(() => _icon.color, value => _icon.color = value, _iconShowedAlpha, data.ShowTime).SetId(gameObject);

            // The delay counts from the call, not from the end of the fade-in. With ShowTime 0.3,
            // DelayTime 2 and HideTime 0.5, the view fades in until 0.3, holds, then fades out
            // from 2 to 2.5.
            DOTween.ToAlpha(() => _label.color, value => _label.color = value, 0f, data.HideTime).SetDelay(data.DelayTime).SetId(gameObject);
            DOTween.ToAlpha(() => _icon.color, value => _icon.color = value, 0f, data.HideTime).SetDelay(data.DelayTime).SetId(gameObject);
            // Only the background fade carries the completion callback, which clears IsShowing.
            DOTween.ToAlpha(() => _bgImage.color, value => _bgImage.color = value, 0f, data.HideTime).SetDelay(data.DelayTime).OnComplete(() =>
            {
                IsShowing = false;
                gameObject.SetActive(true);


                // Views whose name contains this text are deactivated after fading out; others
                // stay active but transparent.
                if (gameObject.name.Contains("NewQuestNotificationView"))
                    {
                    gameObject.SetActive(false);
                }
                
            }).SetId(gameObject);

            _transformToMove.DOLocalMove(Vector3.zero, data.MovementTime);
        }

        public void Cancel() {

            // Does nothing when the view is not showing.
            if(IsShowing) {

                gameObject.SetActive(false);

                DOTween.Kill(gameObject);

                SetDefaultSettings();
                _transformToMove.localPosition = Vector3.zero;
                IsShowing = false;
                gameObject.SetActive(false);
            }

            
        }
    }
}
