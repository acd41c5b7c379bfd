/*
 * Shows a panel describing a chosen island and the route to it, and starts a normal or energy-paid
 * fast trip when checks pass. Start wires the close buttons and caches the travel manager and
 * random-island module. ShowStartTripPanel then stores the island, route and config in fields that
 * the button listeners, icon builders and CanTravel all read, so it must run before either start
 * button is pressed. Each start button asks CanTravel for a verdict and either starts the trip
 * through the travel manager or shows a dialog or the energy recovery panel.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartTripUI : MonoBehaviour
{
    [SerializeField] private GameObject _startTripPanel;
    [SerializeField] private Button _closeTripButton;
    [SerializeField] private Button _backgroundCloseTripButton;
    [SerializeField] private Button _startTripButton;
    [SerializeField] private Button _startFastTripButton;
    [SerializeField] private TextMeshProUGUI _travelTime;
    [SerializeField] private TextMeshProUGUI _energyTravelTime;
    [SerializeField] private TextMeshProUGUI _energyCounter;
    [SerializeField] private GameObject _islandResContent;
    [SerializeField] private GameObject _difficultContent;
    [SerializeField] private GameObject _islandRequirementsPanel;
    [SerializeField] private GameObject _islandRequirementsContent;
    [SerializeField] private GameObject _islandRequirementPrefab;
    [SerializeField] private EnergyRecovery _energyRecoveryPanel;
    [SerializeField] private Text _islandName;
    [SerializeField] private Text _islandDescription;
    [SerializeField] private Image _islandImage;
    [SerializeField] private Text _neededTextKey;

    /// <summary>
    /// Verdict returned by CanTravel. The checks run in the order resources, inactive island, time,
    /// energy, so the first failing check decides which case is returned.
    /// </summary>
    private enum TravelCases
    {
        CanTravel,
        NotEnoughResources,
        NotEnoughTime,
        NotEnoughEnergy,
        IslandInactive
    }

    public enum IslandType
    {
        RegularIsland,
        TraderIsland
    }

    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
    private TravelManager _travelManager;
    /// <summary>
    /// These four fields are filled by ShowStartTripPanel and stay null or default until the panel
    /// is first shown; the start listeners read them when clicked, not when added.
    /// </summary>
    private AreaIsland _currentIsland;
    private Route _currentRoute;
    private Island _currentIslandConfig;
    private IslandType _currentIslandType; 
    
    private void Start()
    {
        
        // Both close actions do the same thing: play the click sound, hide the panel and clear the
        // travel manager's current route.
        _closeTripButton.onClick.RemoveAllListeners();
        _closeTripButton.onClick.AddListener(() =>
        {
            PlayGUISound();
            _startTripPanel.SetActive(false);
            TravelManager.instance.ClearRoute();
        });
        
        _backgroundCloseTripButton.onClick.RemoveAllListeners();
        _backgroundCloseTripButton.onClick.AddListener(() =>
        {
            PlayGUISound();
            _startTripPanel.SetActive(false);
            TravelManager.instance.ClearRoute();
        });

        _startTripPanel.SetActive(false);
        // The start listeners call through this cached reference, so Start must have run before a
        // trip can be started.
        _travelManager = TravelManager.instance;
        _randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
    }

    public void ShowStartTripPanel(AreaIsland island, Route route, Island islandConfig)
    {
        var raftTravelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
        // While a trip is in progress the call returns early and leaves the panel and stored
        // island untouched.
        if(raftTravelModule.GetIsTravel()) return;
        _currentIsland = island;
        _currentRoute = route;
        _currentIslandConfig = islandConfig;
        _currentIslandType = _currentIslandConfig.IslandType;
        _startTripPanel.SetActive(true);
        // This also rebuilds the requirement icons, because InitializeResourceIcons ends by
        // calling InitializeRequirementIcons.
        InitializeResourceIcons();
    
        InitializeDifficult();
        SetButtonText();
        SetButtonsListeners();
        SetImageNameAndDescription();
    }

    private void SetImageNameAndDescription()
    {
        _islandName.text = GameLocalization.Localize(_currentIslandConfig.GetNameKey());
        _neededTextKey.text = $"{GameLocalization.Localize(_currentIslandType == IslandType.RegularIsland ? "needed_key" : "trader_needed_key")}";
        _islandDescription.text = GameLocalization.Localize(_currentIslandConfig.GetDescriptionKey());
        _islandImage.sprite = _currentIslandConfig.LoadIslandSprite();
    }

    private void SetButtonText()
    {
        // Route distance is read directly as seconds, and the fast duration is that value divided
        // by the fast-travel multiplier.
        var durationInSeconds = _currentRoute.Distance;
        var durationInSeconds_FastTrip = _currentRoute.Distance / RaftTravelModule.FAST_TRAVEL_MULTIPLIER;
        // Hours are never shown and minutes count past 60, so 3725 seconds displays as 62 minutes 5
        // seconds.
        _travelTime.text =
            $"{durationInSeconds / 60}{GameLocalization.Localize("minute")} {durationInSeconds % 60}{GameLocalization.Localize("second")}";
        _energyTravelTime.text =
            $"{durationInSeconds_FastTrip / 60}{GameLocalization.Localize("minute")} {durationInSeconds_FastTrip % 60}{GameLocalization.Localize("second")}";
        // The energy cost is shown on every open but is only checked and charged for a fast trip.
        _energyCounter.text = $"{_currentRoute.EnergyNeeded}";
    }

    private void SetButtonsListeners()
    {

        _startTripButton.onClick.RemoveAllListeners();
        _startTripButton.onClick.AddListener(() =>
        {
            // A normal trip passes false, so CanTravel never returns NotEnoughEnergy here and the
            // default throw is not reached for that case; the trip starts with an energy cost of
            // 0.
            TravelCases travelCases = CanTravel(_currentRoute, _currentIslandConfig, false);
            switch (travelCases)
            {
                case TravelCases.CanTravel:
                    _travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
                    _travelManager.StartNewTrip(_currentIsland.nameKey, false, 0);
                    _startTripPanel.SetActive(false);
                    break;
                case TravelCases.NotEnoughResources:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughTime:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.IslandInactive:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
        // The sound listener is added after the check listener, so the click sound plays whatever
        // the verdict is.
        _startTripButton.onClick.AddListener(PlayGUISound);
        
        _startFastTripButton.onClick.RemoveAllListeners();
        _startFastTripButton.onClick.AddListener(() =>
        {
            TravelCases travelCases = CanTravel(_currentRoute, _currentIslandConfig, true);
            switch (travelCases)
            {
                case TravelCases.CanTravel:
                    _travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
                    _travelManager.StartNewTrip(_currentIsland.nameKey, true, _currentRoute.EnergyNeeded);
                    _startTripPanel.SetActive(false);
                    break;
                case TravelCases.NotEnoughResources:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughTime:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughEnergy:
                    // A fast trip that lacks energy opens the energy recovery panel instead of a
                    // dialog.
                    _energyRecoveryPanel.Show();
                    break;
                case TravelCases.IslandInactive:
                    // Unlike the normal-trip dialog, this one closes the panel and clears the
                    // route when the player confirms.
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"),
                        () =>
                        {
                            PlayGUISound();
                            _startTripPanel.SetActive(false);
                            TravelManager.instance.ClearRoute();
                        });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
        _startFastTripButton.onClick.AddListener(PlayGUISound);
    }

    private void InitializeResourceIcons()
    {
        // Unity defers Destroy until the end of the frame, so childCount stays the same during
        // this loop and every index stays valid.
        for (var i = 0; i < _islandResContent.transform.childCount; i++)
        {
            Destroy(_islandResContent.transform.GetChild(i).gameObject);
        }

        foreach (var islandConfigResource in _currentIslandConfig.Resources)
        {
            // Resource icons reuse the requirement prefab, but they are given only the mini-map
            // sprite and no count text.
            var resUI = Instantiate(_islandRequirementPrefab, _islandResContent.transform, false);
            resUI.GetComponent<ResourceUIElement>().Init(MiniMapReceiver.GetMiniMapSprite(islandConfigResource), null);
        }

        InitializeRequirementIcons();
    }

    private void InitializeRequirementIcons()
    {
        for (var i = 0; i < _islandRequirementsContent.transform.childCount; i++)
        {
            Destroy(_islandRequirementsContent.transform.GetChild(i).gameObject);
        }
        
        switch (_currentIslandType)
        {
            case IslandType.RegularIsland:
                // This counts the rows that are actually shown, so the panel is hidden when the
                // config has no requirements or every required amount is zero.
                var hasAnyRequirement = 0;
                foreach (var kvp in _currentIslandConfig.Requirements)
                {
                    if (kvp.Value == 0)
                    {
                        continue;
                    }

                    var reqUI = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);
                    hasAnyRequirement++;
                    // Despite its name, this starts as the red tag and switches to white only when
                    // the inventory count meets the requirement; with 3 held and 5 needed the text
                    // reads "3/5", with the 3 in red and "/5" in beige.
                    var white = "<color=#FF0000>";
                    if (UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(kvp.Key) >=
                        kvp.Value)
                    {
                        white = "<color=#FFFFFF>";
                    }

                    var countRequirement = $"{white}{UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(kvp.Key)}" +
                                           $"<color=#E2DBC8>/{kvp.Value}";
                
                    reqUI.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(kvp.Key).LoadIcon(), countRequirement, null);
                    reqUI.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(kvp.Key));
                }
                _islandRequirementsPanel.SetActive(hasAnyRequirement != 0);
                break;
            case IslandType.TraderIsland:
                // Trader islands show the trade module's progress (Added against Needed) instead
                // of the config's requirements, and the panel is always shown, even when there are
                // no entries.
                var traderIslandModule = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>();
                foreach (var kvp in traderIslandModule.GetInfo())
                {
                    var reqUI = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);

                    var white = "<color=#FF0000>";

                    if (kvp.Value.Added >= kvp.Value.Needed)
                    {
                        white = "<color=#FFFFFF>";
                    }

                    var countRequirement = $"{white}{kvp.Value.Added}" +
                                           $"<color=#E2DBC8>/{kvp.Value.Needed}";
                
                    reqUI.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(kvp.Key).LoadIcon(), countRequirement, null);
                    reqUI.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(kvp.Key));
                }
                _islandRequirementsPanel.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private TravelCases CanTravel(Route route, Island islandConfig, bool isFastTravel)
    {
        // The first requirement whose amount exceeds the player's inventory count returns
        // NotEnoughResources. These config requirements are checked for trader islands too, even
        // though trader islands display trade progress instead.
        foreach (var requirement in islandConfig.Requirements)
        {
            var resAmount = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(requirement.Key);
            if (requirement.Value > resAmount)
            {
                return TravelCases.NotEnoughResources;
            }
        }

        // This finds the travel manager's island entry whose nameKey matches the config Id; only
        // random islands go through the active and time checks.
        var swimItem = _travelManager.AllIslands.FirstOrDefault(x => x.nameKey == islandConfig.Id);
        if (swimItem.IsRandomIsland)
        {
            if (!_randomIslandsGeneratorModule.GetIslandActive(swimItem.nameKey))
            {
                return TravelCases.IslandInactive;
            }
            
            // Only a normal trip is checked against the time left. The time left is compared with
            // the Distance of the route fetched again by id, which is the same value used as the
            // trip duration in seconds.
            if (_randomIslandsGeneratorModule.GetTimeLeft(islandConfig.Id) < _travelManager.GetRouteTo(islandConfig.Id).Distance && !isFastTravel)
            {
                return TravelCases.NotEnoughTime;
            }
        }

        // The energy check applies only to fast travel and compares the route's EnergyNeeded with
        // the current energy count.
        if (isFastTravel && route.EnergyNeeded > EnergyManager.instance.GetEnergyCount())
        {
            return TravelCases.NotEnoughEnergy;
        }

        return TravelCases.CanTravel;
    }

    private void InitializeDifficult()
    {
        // The counter drops by one for each child, so the first Difficult children are set to true
        // and the rest to false; with Difficult 2 and five children, the children get true, true,
        // false, false, false.
        var diff = _currentIslandConfig.Difficult;
        for (var i = 0; i < _difficultContent.transform.childCount; i++)
        {
            _difficultContent.transform.GetChild(i).gameObject.GetComponent<DifficultImage>().Init(diff > 0);
            diff--;
        }
    }
    
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
