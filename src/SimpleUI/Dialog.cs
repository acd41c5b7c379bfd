/*
 * Presents one modal dialog at a time, built from the UI/Dialog resource prefab. Show destroys any
 * current dialog, fills in the title, text and icon, and runs onShow. It then wires the next and
 * close buttons, plus an optional background button, so each one hides the dialog, runs its
 * callback and destroys it shortly after. Enabling and disabling a dialog locks and unlocks
 * first-person movement, and Start fades the text group in over _textSpeed seconds.
 */
using Core.Character.FirstPersonHands;
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class Dialog : MonoBehaviour
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _text;
        [SerializeField] private Button _nextButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private CanvasGroup _textGroup;
        [SerializeField] private Image _iconImage;
        [SerializeField] private GameObject _blockBackground;

        private Button _backgroundButton;

        [SerializeField] private float _textSpeed = 5f;

        /// <summary>
        /// Marks the dialog DestroyCurrent will remove; the public Instance is set and cleared
        /// together with it.
        /// </summary>
        private static Dialog _instance;

        public static Dialog Instance;

        /// <summary>
        /// Runs as a coroutine. With _textSpeed at 5, alpha rises linearly from 0 to 1 over five
        /// seconds, so larger values fade more slowly.
        /// </summary>
        private IEnumerator Start()
        {
            var time = 0f;

            while (time <= _textSpeed)
            {
                yield return null;
                time += Time.deltaTime;
                _textGroup.alpha = time / _textSpeed;
            }
        }

        public Text GetTitle()
        {
            return _title;
        }

        public Text GetText()
        {
            return _text;
        }

        public Image GetImage()
        {
            return _iconImage;
        }

        public Button GetNextButton()
        {
            return _nextButton;
        }

        public Button GetCloseButton()
        {
            return _closeButton;
        }

        public GameObject GetBlockBackground()
        {
            return _blockBackground;
        }

        public static void DestroyCurrent()
        {
            if (_instance != null)
            {
                // Deactivating first runs OnDisable at once, which unlocks movement before the
                // object is destroyed.
                _instance.gameObject.SetActive(false);
                Destroy(_instance.gameObject);
                _instance = null;
                Instance = null;
            }
        }

        public static void Show(string title, string text, Sprite iconImage = null, System.Action onShow = null, System.Action onClick = null, System.Action onClose = null, System.Action onClickBackground = null)
        {
            DestroyCurrent();

            var prefab = Resources.Load<GameObject>("UI/Dialog");
            var newInstance = Instantiate(prefab).GetComponent<Dialog>();

            newInstance.GetTitle().text = title;
            newInstance.GetText().text = text;

            if (iconImage == null)
            {
                newInstance.GetImage().color = Color.clear;
            }
            else
            {
                newInstance.GetImage().color = Color.white;
            }

            newInstance.GetImage().sprite = iconImage;

            // onShow runs before the buttons are wired and before the dialog is activated.
            onShow?.Invoke();

            newInstance.GetNextButton();
            newInstance.GetNextButton().onClick.AddListener(() =>
            {
                // Removing the listeners first means this handler cannot run onClick a second
                // time.
                newInstance.GetNextButton().onClick.RemoveAllListeners();
                // Hiding first unlocks movement through OnDisable before the callback runs; a
                // dialog shown from inside the callback locks it again when it is enabled.
                newInstance.gameObject.SetActive(false);
                onClick?.Invoke();

                // The object lingers, inactive, for 0.01 s before it is destroyed.
                Destroy(newInstance.gameObject, 0.01f);
            });

            newInstance.GetCloseButton();
            newInstance.GetCloseButton().onClick.AddListener(() =>
            {
                newInstance.GetCloseButton().onClick.RemoveAllListeners();
                newInstance.gameObject.SetActive(false);
                onClose?.Invoke();

                Destroy(newInstance.gameObject, 0.01f);
            });

            // The background becomes clickable only when a callback is given, using a Button added
            // at runtime to the block background object.
            if (onClickBackground != null)
            {
                var blockBackgroundButton = newInstance.GetBlockBackground().AddComponent<Button>();

                blockBackgroundButton.onClick.AddListener(() =>
                {
                    blockBackgroundButton.onClick.RemoveAllListeners();

                    newInstance.gameObject.SetActive(false);
                    onClickBackground?.Invoke();

                    Destroy(newInstance.gameObject, 0.01f);
                });
            }

            // If the instance is not already active, this runs OnEnable and locks movement.
            newInstance.gameObject.SetActive(true);

            _instance = newInstance;
            Instance = _instance;
        }

        private void OnEnable()
        {
            // A single static flag shared by all dialogs, so the last dialog enabled or disabled
            // decides whether movement is locked.
            FirstPersonControl.IsLockMove = true;
        }

        private void OnDisable()
        {
            FirstPersonControl.IsLockMove = false;
        }
    }
}
