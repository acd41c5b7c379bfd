/*
 * Drives the fabrique panel: it binds the item, fire and result slots to one fabrique's state and
 * shows craft progress, remaining time and the speed-up price. ConfigureByFabrique picks the
 * fabrique. Configure then sets up the slots by furniture type, and it runs again when the view is
 * enabled or when a FabriquesModuleChangeEvent arrives while enabled. Update refreshes module
 * state every frame and redraws progress, and an action registered by name with an interval
 * argument of 10 also calls UpdateState. The buttons open the recipe list for this fabrique and
 * buy a speed-up.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Fabriques
{
    public class FabriqueView : MonoBehaviour
    {
        [SerializeField] private Button _speedUpButton;
        
        [SerializeField] private Button _reciepeButton;
        [SerializeField] private Text _speedUpText;
        [SerializeField] private TextMeshProUGUI _fabriqueName;

        [SerializeField] private FabriqueSlot _fabriqueSlotOne;
        [SerializeField] private FabriqueSlot _fireSlot;
        [SerializeField] private FabriqueSlot _resultSlot;

        [SerializeField] private Text _remainingTimeText;
        [SerializeField] private Image _progressBackground;
        [SerializeField] private Image _progressImage;

        private FabriquesModule _fabriqueModule;
        private StoragesModule _storagesModule;
        public int Fabriqueindex;
        private InventoryView _inventoryView;
        private ConcreteFabriqueState _fabriqueState;
        private Dictionary<string, FabriqueReciepes> _cachedReciepes;

        private void Awake()
        {
            // Recipes are indexed by RecipeId for the oven progress lookup in Update;
            // Dictionary.Add throws on a duplicate RecipeId.
            var recipes = Definitions.GetAll<FabriqueReciepes>();
            _cachedReciepes = new Dictionary<string, FabriqueReciepes>();
            foreach (var v in recipes)
            {
                _cachedReciepes.Add(v.RecipeId, v);
            }

            // The lambda reads _fabriqueModule each time it runs, so it uses the module assigned
            // just below.
            DelayedActionManager.Instance.SetRepeatedActionByName("FabriqueUpdate",() =>
            {
                _fabriqueModule.UpdateState();
            },10);
            _fabriqueModule = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>();
            _storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();

         

            _reciepeButton.onClick.AddListener(ShowWithCurrentFabrique);
            _speedUpButton.onClick.AddListener(SpeedUp);
        }

        private void ShowWithCurrentFabrique()
        {
            SimpleUI.Instance.GetOrCreate<Recipies.ReciepesView>().ShowWithFabriques(_fabriqueState.FactoryId);
        }
        
        public void DeselectAll()
        {
            _fabriqueSlotOne.SetSelected(false);
            _fireSlot.SetSelected(false);
            _resultSlot.SetSelected(false);
        }
        
        private void SpeedUp()
        {
            // The recipe id is read before the speed-up call, so the InAppPurchase entry names the
            // recipe that was in progress at the press. A negative returned price logs nothing.
            var recipeId = _fabriqueState.CurrentReciepeInProgress;
            var startPrice = _fabriqueModule.SpeedUpCurReciepe(Fabriqueindex);
            if (startPrice >= 0)
            {
                Anal.AnalManager.InAppPurchase("RecipeSpeedUp", recipeId, 1, startPrice, "coin");
            }
        }

        private void OnEnable()
        {
            // This subscription is paired with the unsubscribe in OnDisable, so only an enabled
            // view reconfigures when the module changes.
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<FabriquesModuleChangeEvent>(FabriqueModuleChangedHandler);
            _fabriqueModule.UpdateState();
            Configure();
        }

        public void ConfigureByFabrique(int fabriqueId, InventoryView inventoryView) 
        {
            // Fabriqueindex keeps the id for the speed-up calls, which take the index rather than
            // the state.
            _fabriqueState = _fabriqueModule.GetConcreteFabriqueinfo(fabriqueId);
            Fabriqueindex = fabriqueId;
            _fabriqueName.text =
                GameLocalization.Localize(Definitions.Get<FurnituresItems>(_fabriqueState.FactoryId).GetNameKey());
            _inventoryView = inventoryView;
            _fabriqueSlotOne.SetSelected(false);
            Configure();
        }

        private void OnDisable()
        {
            UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<FabriquesModuleChangeEvent>(FabriqueModuleChangedHandler);
        }

        private void FabriqueModuleChangedHandler(FabriquesModuleChangeEvent eventData)
        {
            Configure();
        }

        private void Configure()
        {
            if (_fabriqueState == null)
            {
                return;
            }

            // A factory has no fire slot, so that slot is hidden and cleared; an oven uses all
            // three slots; any other furniture type throws.
            if (_fabriqueState.FurnitureItem.Type == FurnitureType.factory)
            {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);

                _fireSlot.gameObject.SetActive(false);
                _fireSlot.Clear();

                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);
            }
            else if (_fabriqueState.FurnitureItem.Type == FurnitureType.oven)
            {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);

                _fireSlot.gameObject.SetActive(true);
                _fireSlot.Configure(_fabriqueState);

                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Last oven milliseconds-to-end computed by Update.
        /// </summary>
        public long remaim;

        private void Update()
        {
             _fabriqueModule.UpdateState();

            // Without a recipe in progress, the progress bar, time text and speed-up button are
            // hidden.
            if (_fabriqueState == null || string.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress))
            {
                _remainingTimeText.text = string.Empty;
                _progressImage.enabled = false;
                _progressBackground.enabled = false;
                _speedUpButton.gameObject.SetActive(false);
                return;
            }

            _progressImage.enabled = true;
            _progressBackground.enabled = true;
            switch (_fabriqueState.FurnitureItem.Type)
            {
                case FurnitureType.oven:
                    // Oven progress uses the recipe's craft time: CraftTimeInSeconds 120 with
                    // 30000 ms left gives 1 − 30000/120000 = 0.75. At zero ms left, the text and
                    // speed-up button are hidden and the method returns early.
                    long milliOvenToEnd = _fabriqueModule.GetMsToEnd(_fabriqueState);
                    if (string.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress) || milliOvenToEnd == 0)
                    {
                        _remainingTimeText.text = string.Empty;
                        _speedUpButton.gameObject.SetActive(false);
                        return;
                    }

                    remaim = milliOvenToEnd;
                    var overffilAmount = 1f -
                                         (float) milliOvenToEnd /
                                         (float) ((_cachedReciepes[_fabriqueState.CurrentReciepeInProgress]
                                                       .CraftTimeInSeconds) *
                                                  1000);
                    _progressImage.fillAmount = overffilAmount;

                    // Integer division splits the milliseconds into minutes and seconds: 125400 ms
                    // becomes 125 s, which is 2 min 5 s, passed as the two format arguments.
                    var secondsOvenRemainingTime = milliOvenToEnd / 1000;
                    long ovenMinutes = secondsOvenRemainingTime / 60;
                    long ovenSeconds = secondsOvenRemainingTime % 60;

                    _remainingTimeText.text = string.Format
                    (GameLocalization.Localize(TimeFormatText),
                     IntToStringCacher.GetString(ovenMinutes),
                     IntToStringCacher.GetString(ovenSeconds));

                    break;
                case FurnitureType.factory:
                    // The factory's fill uses the state's own start and end timestamps instead of
                    // the recipe time. At zero ms left, the state is updated again and the bar
                    // shows full.
                    long milliseconsdsToEnd = _fabriqueModule.GetMsToEnd(_fabriqueState);
                    if (milliseconsdsToEnd == 0)
                    {
                        _fabriqueModule.UpdateState();
                    }

                    var fillAmount = 1f - (float) milliseconsdsToEnd /
                                     (float) (_fabriqueState.EndTimeStamp - _fabriqueState.StartTimeStamp);
                    _progressImage.fillAmount = fillAmount;
                    var secondsRemainingTime = milliseconsdsToEnd / 1000;
                    long minutes = secondsRemainingTime / 60;
                    long seconds = secondsRemainingTime % 60;

                    _remainingTimeText.text = string.Format
                    (GameLocalization.Localize(TimeFormatText),
                     IntToStringCacher.GetString(minutes),
                     IntToStringCacher.GetString(seconds));
                    break;
            }

            // Reached only when an oven has time left or for a factory; the button text shows the
            // current price from GetSpeedUpPrice.
            _speedUpButton.gameObject.SetActive(true);
            _speedUpText.text = String.Format(GameLocalization.Localize(SpeedUpFormatKey),
                                              IntToStringCacher.GetString(_fabriqueModule.GetSpeedUpPrice(Fabriqueindex)));
        }

        /// <summary>
        /// Localization keys whose strings are format patterns: the time pattern takes minutes and
        /// seconds, and the speed-up pattern takes the price.
        /// </summary>
        private const string TimeFormatText = "time_format_key";
        private const string SpeedUpFormatKey = "speed_up_format_key";
    }
}
