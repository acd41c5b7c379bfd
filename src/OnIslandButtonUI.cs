/*
 * Keeps a world-map button pinned over the current island in screen space and switches it between
 * two modes. During a normal (not fast) raft trip it shows the energy needed to finish at once,
 * and a click either spends that through SetFastTravel or opens the energy recovery panel when
 * energy is short. With no trip running it shows an enter label, and a click records a travel
 * statistic, fades out and loads the island's scene, first going through the SDK loading step when
 * indexGoGame is nonzero. Visibility is set by island-reached and travel-state events and adjusted
 * every LateUpdate.
 */
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandButtonUI : MonoBehaviour
{
    /// <summary>
    /// InitButton sets this, but LateUpdate replaces it every frame with the current island from
    /// TravelManager.
    /// </summary>
    private Transform _buttonTarget;
    ConcreteSharedLogic.src.Items.Route _targetRoute;
    RectTransform _ourTransform;
    Camera _mainCam;
    private int _needEnergyToTravelFast;
    RaftTravelModule _travelModule;
    [SerializeField]
    private GameObject _energyPanel;
    [SerializeField]
    private TMPro.TextMeshProUGUI _textEnergyCounter;
    [SerializeField]
    private GameObject _enterPanel;
    [SerializeField]
    private Text _travelEnterText;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private EnergyRecovery _energyRecoveryPanel;

    public void InitButton(AreaIsland island, ConcreteSharedLogic.src.Items.Route route)
    {
        _buttonTarget = island.transform;
        _targetRoute = route;
    }

    void Start()
    {
        // The first camera in allCameras is used for world-to-screen placement.
        _mainCam = Camera.allCameras[0];
        // Clearing first leaves exactly these two click handlers.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnButtonClick);
        _button.onClick.AddListener(PlayGUISound);
        _ourTransform = GetComponent<RectTransform>();

        // Subscribed here the first time; OnEnable subscribes again after each later re-enable.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<IslandReachedEvent>(IslandReachedHandler);
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);

        // This is set last, so a non-null value also tells OnEnable that Start has already run.
        _travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
    }

    void OnEnable()
    {
        // On the first enable Start has not run yet and does the subscribing itself.
        if (_travelModule != null)
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<IslandReachedEvent>(IslandReachedHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
        }
    }

    void OnDisable()
    {
        // Unsubscribing on every disable pairs with the resubscription in OnEnable.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandReachedEvent>(IslandReachedHandler);
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
    }

    private void IslandReachedHandler(IslandReachedEvent eventData)
    {
        OnIslandReached(eventData.IslandName);
    }

    private void TravelModuleStateChangedHandler(RaftTravelStateChangedEvent eventData)
    {
        DoingShitKostilMethod(eventData.IsTravel);
    }


    /// <summary>
    /// Shows the button on any travel-state change whatever the flag says; LateUpdate then hides it
    /// again when a fast trip is under way.
    /// </summary>
    private void DoingShitKostilMethod(bool blah)
    {
        ButtonState(true);
    }

    private void OnIslandReached(string islandName)
    {
        // The button is hidden on arrival at region1_lighthouse and shown on arrival anywhere
        // else.
        ButtonState(islandName == CURRENT_HOME_ISLAND ? false : true);
    }

    const string CURRENT_HOME_ISLAND = "region1_lighthouse";
    /// <summary>
    /// Mirrors the button's active state and gates all LateUpdate work; once it is false, only an
    /// event handler can turn it back on.
    /// </summary>
    bool _stateButton = true;
    private void ButtonState(bool state)
    {
        _stateButton = state;
        _button.gameObject.SetActive(_stateButton);
    }

    void LateUpdate()
    {
        if (_stateButton)
        {
            _buttonTarget = TravelManager.instance.GetCurrentIsland().transform;
            bool isEnergyActive = (!_travelModule.GetIsFastTravel() && _travelModule.GetIsTravel());
            PanelSwitch(isEnergyActive);
            _ourTransform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + TravelManager.instance.GetCurrentIsland()._onIslandIconOffset);
            if (isEnergyActive)
            {
                // The cost scales with the fraction of the route still ahead. With Distance 100,
                // 30 time left and EnergyNeeded 10 it is 3; with 4 left it is 0.4, which rounds to
                // 0 and is raised to the minimum of 1.
                float progress = (float)_travelModule.GetTimeLeft() / (float)TravelManager.instance.GetRoute().Distance;
                int energyCount = TravelManager.instance.GetRoute().EnergyNeeded;
                _needEnergyToTravelFast = Mathf.RoundToInt(energyCount * progress);
                _needEnergyToTravelFast = _needEnergyToTravelFast < 1 ? 1 : _needEnergyToTravelFast;
                _textEnergyCounter.text = string.Format("{0}", _needEnergyToTravelFast);
            }
            else
            {
                _needEnergyToTravelFast = 0;
                // Outside a normal trip, the button stays only when no trip runs, so it hides
                // during fast travel.
                ButtonState(!_travelModule.GetIsTravel());
                _travelEnterText.text = GameLocalization.Localize("enter");
            }
        }
    }

    private void PanelSwitch(bool isEnergyActive)
    {
        _enterPanel.SetActive(!isEnergyActive);
        _energyPanel.SetActive(isEnergyActive);
    }

    private void OnButtonClick()
    {
        if (_travelModule.GetIsTravel() && !_travelModule.GetIsFastTravel())
        {
            // The cost is recomputed from the time left at the moment of the click, without the
            // minimum of 1 applied to the label.
            float progress = (float)_travelModule.GetTimeLeft() / (float)TravelManager.instance.GetRoute().Distance;
            int energyCount = TravelManager.instance.GetRoute().EnergyNeeded;
            Debug.Log(energyCount * progress);
            _needEnergyToTravelFast = Mathf.RoundToInt(energyCount * progress);

            // With too little energy nothing is spent, and the recovery panel opens instead.
            if (_needEnergyToTravelFast > EnergyManager.instance.GetEnergyCount())
            {
                _energyRecoveryPanel.Show();
            }
            else
            {
                AnalManager.OnFastTravel(TravelManager.instance.GetRoute().From,
                    TravelManager.instance.GetRoute().To, _needEnergyToTravelFast,
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy());
                _travelModule.SetFastTravel(_needEnergyToTravelFast);
            }
        }
        else if (!_travelModule.GetIsTravel())
        {
            // Both branches do the same work; a nonzero index only defers it until the SDK loading
            // callback.
            if (Singleton<UnityCallSDK>.Instance.indexGoGame != 0)
            {
                Singleton<UnityCallSDK>.Instance.Loading(() =>
                {
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>()
                        .StoreStatitic(ActionType.Travel, TravelManager.instance.GetCurrentIsland().nameKey, 1);
                    // The temp stat IsDeadLastTime is reset to "0" before leaving for the island.
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "0");

                    // The scene load is passed as the callback of a two-second fade.
                    SimpleUI.SimpleUI.Instance.GetOrCreate<FadeView>().Show(2f, delegate
                    {
                        SceneLoader.Load(TravelManager.instance.GetCurrentIslandConfig().SceneName);
                    }, FadeView.FadeType.FadeIn);
                });
            }
            else
            {
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>()
                    .StoreStatitic(ActionType.Travel, TravelManager.instance.GetCurrentIsland().nameKey, 1);
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "0");

                SimpleUI.SimpleUI.Instance.GetOrCreate<FadeView>().Show(2f, delegate
                {
                    SceneLoader.Load(TravelManager.instance.GetCurrentIslandConfig().SceneName);
                }, FadeView.FadeType.FadeIn);
            }
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
