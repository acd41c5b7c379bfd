/*
 * Drives a connect button. On click it checks the network connection, then either offers a
 * no-internet dialog or shows a waiting popup, saves game state, blocks further saves and reports
 * an analytics click. While the button is enabled, localization changes call UpdateInfo through a
 * subscription added in OnEnable and removed in OnDisable.
 */
using ConcreteSharedLogic.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using Anal;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using LiteNetLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SocialButton : MonoBehaviour
{
    [SerializeField] private Button _connectButton;
    [SerializeField] private TextMeshProUGUI _socialConnectedText;
    [SerializeField] private TextMeshProUGUI _userLabelText;
    [SerializeField] private WaitingPopUp _waitingPopUp;

    public const string SocialConnected = "gp_title_connected";
    public const string SocialDisconnected = "gp_title_disconnected";

    private void OnEnable()
    {
        UpdateInfo();
        GameLocalization.OnLocalizationChanged += OnLocalizationChangedHandler;
    }

    /// <summary>
    /// Unsubscribing here stops the static event from calling into a disabled or destroyed button.
    /// </summary>
    private void OnDisable()
    {
        GameLocalization.OnLocalizationChanged -= OnLocalizationChangedHandler;
    }

    private void OnLocalizationChangedHandler()
    {
        UpdateInfo();
    }

    private void Start()
    {
        // Clearing first leaves only the two listeners below, in this order: click handling, then
        // the sound.
        _connectButton.onClick.RemoveAllListeners();
        _connectButton.onClick.AddListener(OnConnectButtonClick);
        _connectButton.onClick.AddListener(PlayGUISound);
    }

    void UpdateInfo()
    {
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    
    private void OnConnectButtonClick()
    {
        if (SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.GetConnectionState() !=
            ConnectionState.Connected)
        {
            // The dialog receives the button's own Invoke, so its callback reruns the whole click,
            // including this connection check and the sound.
            NoInternetDialog.Show(_connectButton.onClick.Invoke);
            return;
        }
        Debug.Log("Authenticate");
        // The serialized popup reference is replaced by the one SimpleUI returns.
        _waitingPopUp = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<WaitingPopUp>();
        
        _waitingPopUp.ShowAndWait();
        // Save runs before CanSave is cleared, so the current state is written and later saves
        // that check this flag are blocked.
        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.Save();
        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.CanSave = false;
        
        AnalManager.OnGPClick();
    }
}
