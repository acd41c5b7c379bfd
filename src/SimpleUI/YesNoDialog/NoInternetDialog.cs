/*
 * Shows a single no-internet dialog loaded from Resources, with localized title, description and
 * button texts. Any existing dialog is destroyed first, and the new one is kept across scene loads
 * through DontDestroyOnLoad. Yes runs the retry callback, No runs the optional cancel callback,
 * and Close runs neither. Each handler removes its own listener, hides the dialog at once and
 * destroys it half a second later.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    public class NoInternetDialog : MonoBehaviour
    {
        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private Button _noButton;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _modalBlockerButton;

        [SerializeField]
        private TextMeshProUGUI _titleText;

        [SerializeField]
        private TextMeshProUGUI _descriptionText;

        [SerializeField]
        private TextMeshProUGUI _yesText;
        
        [SerializeField]
        private TextMeshProUGUI _noText;

        /// <summary>
        /// The current dialog. Unity's overloaded null check reports destroyed objects as null, so
        /// once the delayed Destroy completes this field tests as null even though it is not
        /// cleared.
        /// </summary>
        private static NoInternetDialog _instance;

        /// <summary>
        /// Destroys the current dialog immediately and clears the field, without running any
        /// callback.
        /// </summary>
        public static void DestroyCurrent()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }

        /// <summary>
        /// Unlike YesNoDialog, a second call replaces the existing dialog instead of being ignored.
        /// onYesClick is called without a null check, so it is required.
        /// </summary>
        public static void Show(Action onYesClick, Action noButtonClick = null)

        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
            }

            var loadAsset = Resources.Load<GameObject>("UI/YesNoDialog/NoInternetDialog");

            var newInstance = Instantiate(loadAsset).GetComponent<NoInternetDialog>();
            newInstance._titleText.text = GameLocalization.Localize("no_internetdialog_title");
            newInstance._descriptionText.text = GameLocalization.Localize("no_internetdialog_description");
            newInstance._yesText.text = GameLocalization.Localize("repeat");
            // The listener is removed first so a second click cannot run onYesClick twice. The
            // object is deactivated at once and destroyed 0.5 s later.
            newInstance._yesButton.onClick.AddListener(() =>
            {
                newInstance._yesButton.onClick.RemoveAllListeners();
                newInstance.gameObject.SetActive(false);
                onYesClick();
                Destroy(newInstance.gameObject, 0.5f);
                DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
            });

            // noButtonClick is optional and invoked with ?. so null is allowed.
            newInstance._noButton.onClick.AddListener(() =>
            {
                newInstance._noButton.onClick.RemoveAllListeners();
                newInstance.gameObject.SetActive(false);
                noButtonClick?.Invoke();
                Destroy(newInstance.gameObject, 0.5f);
                DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
            });

            newInstance._noText.text = GameLocalization.Localize("cancel");

            // Close runs no callback. It destroys whatever dialog _instance refers to at the
            // moment of the click.
            newInstance._closeButton.onClick.AddListener(() =>
            {
                newInstance._closeButton.onClick.RemoveAllListeners();
                newInstance.gameObject.SetActive(false);
                Destroy(_instance.gameObject, 0.5f);
            });
            newInstance.gameObject.SetActive(true);
            _instance = newInstance;
            // Passing the component makes Unity keep its whole root GameObject through scene
            // loads.
            DontDestroyOnLoad(_instance);
        }
    }
}
