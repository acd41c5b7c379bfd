/*
 * Generic popup with a title, a description and up to three actions (yes, no and modal-blocker
 * click), loaded from Resources and kept across scene loads. The public Show overloads and
 * ShowWithFade all forward to one private Show, which fills default values. While a dialog exists,
 * further Show calls are ignored. Each button handler removes its own listener, calls
 * DisableWindow, runs the caller's action and destroys the object after 0.5 s, and in fade mode
 * the yes action runs in the FadeView completion callback. An empty or null no-button label hides
 * the no button, and the modal blocker only reacts when a callback is given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    public class YesNoDialog : PopUp
    {
        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private Button _noButton;

        [SerializeField]
        private Button _modalBlockerButton;

        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private Text _yesText;

        [SerializeField]
        private Text _noText;

        [SerializeField]
        private Image _modalBlocker;

        [SerializeField]
        private FadeView _fadeView;

        /// <summary>
        /// Relies on Unity's null check: the field is not cleared after the delayed Destroy, but it
        /// tests as null once destruction completes.
        /// </summary>
        private static YesNoDialog instance;

        /// <summary>
        /// Destroys the open dialog immediately without running any of its actions.
        /// </summary>
        public static void DestroyCurrent()
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
                instance = null;
            }
        }

        private static void Show(string title, string description, string yesButtonName, string noButtonName, Action onYesClick,
            Action noButtonClick = null, Action modalBlockerClick = null, bool isFade = false)
        {
            // Drops the request while a dialog exists, including during the 0.5 s between a click
            // and the delayed destroy. A Show call made in that gap does nothing.
            if (instance != null)
            {
                return;
            }

            var newInstance = Instantiate(Resources.Load<GameObject>("UI/YesNoDialog/YesNoDialog")).GetComponent<YesNoDialog>();
            newInstance._modalBlocker.enabled = true;
            newInstance._titleText.text = title;
            newInstance._descriptionText.text = description;
            newInstance._yesText.text = yesButtonName;
            // Called only for faded dialogs, before any listener is wired.
            if (isFade)
            {
                newInstance.DontDestroyOrDisable();
            }
            newInstance._yesButton.onClick.AddListener(() =>
            {
                newInstance._yesButton.onClick.RemoveAllListeners();
                newInstance.DisableWindow();
                DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");

                // With a fade, onYesClick and the destroy wait for the one-second FadeIn on
                // _fadeView to call back. Without one, they run at once.
                if (isFade)
                {
                    newInstance._fadeView.Show(1f, () =>
                    {
                        onYesClick();
                        Destroy(newInstance.gameObject, 0.5f);
                    }, FadeView.FadeType.FadeIn);
                }
                else
                {
                    onYesClick();
                    Destroy(newInstance.gameObject, 0.5f);
                }
            });

            // An empty label is how the one-button overloads hide the no button; noButtonClick is
            // then never wired.
            if (string.IsNullOrEmpty(noButtonName))
            {
                newInstance._noButton.gameObject.SetActive(false);
            }
            else
            {
                newInstance._noButton.onClick.AddListener(() =>
                {
                    newInstance._noButton.onClick.RemoveAllListeners();
                    newInstance.DisableWindow();
                    noButtonClick?.Invoke();
                    Destroy(newInstance.gameObject, 0.5f);
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
                });
                newInstance._noText.text = noButtonName;
            }


            // Without a callback the blocker has no listener, so clicking outside does nothing.
            if (modalBlockerClick != null)
            {
                newInstance._modalBlockerButton.onClick.AddListener(() =>
                {
                    newInstance._modalBlockerButton.onClick.RemoveAllListeners();
                    newInstance.DisableWindow();
                    modalBlockerClick();
                    // Destroys the dialog that instance refers to when clicked.
                    Destroy(instance.gameObject, 0.5f);
                });
            }

            // instance is assigned only after the window is filled and shown, so the null guard
            // above only applies to later calls.
            newInstance.ShowWindow();
            instance = newInstance;
            DontDestroyOnLoad(instance);
        }

        /// <summary>
        /// One-button dialog whose yes action does nothing, with the no button hidden.
        /// </summary>
        public static void Show(string title, string description, string yesButtonName) =>
            Show(title, description, yesButtonName,
                 string.Empty, () => { });

        /// <summary>
        /// One-button dialog; string.Empty hides the no button.
        /// </summary>
        public static void Show(string title, string description, string yesButtonName, Action yesAction) =>
            Show(
                title,
                description,
                yesButtonName,
                string.Empty,
                yesAction);

        /// <summary>
        /// Two buttons; the no button only closes the dialog, because noButtonClick stays null.
        /// </summary>
        public static void Show(string title, string description, string yesButtonName, Action yesAction, string noButton) =>
            Show(
                title,
                description,
                yesButtonName,
                noButton,
                yesAction);

        /// <summary>
        /// Two buttons, each with its own action; the modal blocker stays inert.
        /// </summary>
        public static void Show(string title, string description, string yesButtonName, Action yesAction, string noButton, Action noAction) =>
            Show(title,
                 description,
                 yesButtonName,
                 noButton,
                 yesAction,
                 noAction);

        /// <summary>
        /// Also wires the modal blocker, so clicking outside runs the given action and closes the
        /// dialog.
        /// </summary>
        public static void Show(string title, string description, string yesButtonName, Action yesAction, string noButton, Action noAction, Action modalBlocker) =>
            Show(title,
                 description,
                 yesButtonName,
                 noButton,
                 yesAction,
                 noAction,
                 modalBlocker);

        /// <summary>
        /// The yes path fades before running yesAction, while the no path does not. The empty
        /// blocker action makes a click outside close the dialog without any other effect.
        /// </summary>
        public static void ShowWithFade(string title, string description, string yesButtonName, Action yesAction, string noButton, Action noAction) =>
            Show(title,
                 description,
                 yesButtonName,
                 noButton,
                 yesAction,
                 noAction,
                 () => { },
                 true);
    }
}
