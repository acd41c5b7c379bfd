/*
 * Hosts the global map screen's UI. It publishes itself as Instance and exposes the container that
 * map pointers are spawned into. It opens the start-trip panel when TravelManager raises
 * onTripCanStart, and opens the inventory from the backpack button. Two seconds after each
 * backpack click it runs Chaping, which calls the SDK and reports progress events.
 */
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapUI : MonoBehaviour
{
    public static GlobalMapUI Instance;

    [SerializeField] private Button _backpackButton;
    [SerializeField] private Button _coinButton;
    [SerializeField] private Button _energyButton;
    [SerializeField] private OnIslandButtonUI _buttonOnIsland;
    [SerializeField] private StartTripUI _startTripUi;
    [SerializeField] private RectTransform _onMapUi;

    private bool isShowAd = true;
    private bool _started;

    /// <summary>
    /// Unsubscribes here; Start subscribes the first time and OnEnable subscribes again after
    /// each later re-enable.
    /// </summary>
    private void OnDisable()
    {
        TravelManager.instance.onTripCanStart -= ShowTripPanel;
    }

    public RectTransform GetOnMapUiTransform()
    {
        return _onMapUi;
    }
    
    private void OnEnable()
    {
        Instance = this;
        // The first OnEnable runs before Start, which subscribes on its own; this flag keeps that
        // first enable from subscribing a second time.
        if (_started)
        {
            TravelManager.instance.onTripCanStart += ShowTripPanel;
        }
    }


    private void OpenChaPing()
    {
    }


    void Start()
    {
        TravelManager.instance.onTripCanStart += ShowTripPanel;
        _started = true;
        _backpackButton.onClick.AddListener(() =>
        {
            SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll();
            // Invoked by method name, so renaming Chaping would stop this call without a compile
            // error.
            Invoke("Chaping",2);
        });
    }

    void Chaping()
    {
        Singleton<UnityCallSDK>.Instance.GameBackPag();
        // The People event is sent only once, guarded by a PlayerPrefs flag; the Num event below
        // is sent on every call.
        if (PlayerPrefs.GetInt("Game_OpenBackPagPeople")==0)
        {
            PlayerPrefs.SetInt("Game_OpenBackPagPeople",1);
            UnityCallSDK.U3dCallSDKGameProgress("Game_OpenBackPagPeople");
        }
        UnityCallSDK.U3dCallSDKGameProgress("Game_OpenBackPagNum");
        CancelInvoke("Chaping");
    }
    
    

    private void ShowTripPanel(AreaIsland island, ConcreteSharedLogic.src.Items.Route route, SharedLogic.ConcreteSharedLogic.src.Items.Island islandConfig)
    {
        // Skips the panel when the island's nameKey equals the value
        // RaftTravelModule.GetFromTravel returns.
        if (UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.RaftTravelModule>().GetFromTravel() != island.nameKey)
        {
           _startTripUi.ShowStartTripPanel(island,route,islandConfig);
        }
    }
}
