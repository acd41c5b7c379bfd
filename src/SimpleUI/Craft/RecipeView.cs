/*
 * A crafting panel for one recipe. It shows the product, the ingredient counts and a button area
 * that depends on state, and it lets the player craft the recipe or unlock it. Awake pulls the
 * inventory, craft, experience and skill point modules from the shared logic. The panel redraws
 * when those modules report a storage change, a recipe opening, a completed craft or a reset.
 * While a craft runs, a linear tween fills a slider until the end timestamp and then completes the
 * craft through the module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UI.PlayerControls;

using UnityEngine;
using UnityEngine.Events;

namespace SimpleUI.Craft
{
    public class RecipeView : MonoBehaviour
    {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _descriptionLabel;
        [SerializeField]
        private Image _productImage;
        [SerializeField]
        private RecipeElement[] _recipeElements;
        [SerializeField]
        private Button _craftButton;
        [SerializeField]
        private Sprite _buttonEnabledSprite;
        [SerializeField]
        private Sprite _buttonDisabledSprite;
        [SerializeField]
        private GameObject _restrictedByLevelPanel;
        [SerializeField]
        private Text _restrictedLabel;
        [SerializeField] 
        private Button _openButton;
        [SerializeField]
        private TextMeshProUGUI _openButtonLabel;
        [SerializeField]
        private NotificationViewData _inventoryFullNotifData;
        [SerializeField]
        private NotificationView _notif;
        [SerializeField] 
        private Slider _craftSlider;

        private CraftRecipe _model;
        private PlayerInventoryModule _inventoryModule;
        private CraftModule _craftModule;
        private ExperienceModule _experienceModule;
        private SkillpointsModule _skillpointsModule;

        private Tween _craftDelay;

        /// <summary>
        /// While any craft is running, the recipe whose product matches the process result replaces
        /// the assigned model. Find returns null if no recipe matches.
        /// </summary>
        private CraftRecipe _actualModel
        {
            get
            {
                var activeCraft = _craftModule.GetStateUnsafe().ActiveProcess;
                if (activeCraft != null)
                    return Definitions.GetAll<CraftRecipe>().Find(r => r.ProductId == activeCraft.ResultId);
                return _model;
            }
        }

        /// <summary>
        /// Each read evaluates _actualModel again, including the recipe lookup during an active
        /// craft.
        /// </summary>
        private bool _hasActualModel => _actualModel != null;

        public RectTransform GetCraftButtonRect()
        {
            return _craftButton.GetComponent<RectTransform>();
        }

        private void Awake()
        {
            _inventoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            _craftModule = UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
            _experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
            _skillpointsModule = UnitySharedLogic.Instance.SharedLogic.Get<SkillpointsModule>();
            // Events are bound once in Awake rather than on enable, so they also arrive while the
            // view is inactive. Draw returns early in that case, and OnEnable redraws when the
            // view is shown again.
            BindEvents();
            _craftButton.onClick.AddListener(() =>
            {
                Craft();
                MasterAudio.PlaySound("GUI (1)");
            });

            _openButton.onClick.AddListener(() =>
            {
                Open();
                MasterAudio.PlaySound("GUI (1)");
            });
        }


        private void OnEnable()
        {
            // Redraws on becoming visible to pick up changes skipped while inactive. Before
            // SetModel, nothing is drawn unless a craft is active.
            if (_hasActualModel)
                Draw();
        }

        private void BindEvents()
        {
            _inventoryModule.OnStorageChange += OnStorageChanged;
            _craftModule.OnOpenRecipe += OnOpenRecipe;
            _craftModule.OnCompleteCraft += OnCompleteCraft;
            _craftModule.OnReset += OnResetCraft;
        }

        private void OnStorageChanged()
        {
            Draw();
        }

        private void OnOpenRecipe(string recipeId)
        {
            // Redraws only when the opened recipe is the one this view shows.
            if (_actualModel == null) return;
            if (_actualModel.ProductId != recipeId) return;
            Draw();
        }

        private void OnResetCraft()
        {
            Draw();
        }

        private void OnCompleteCraft()
        {
            MasterAudio.PlaySound("Craft_Stuk_stuk");
            // Reports the craft with a count of 1, the current level and the current scene.
            Anal.AnalManager.OnCraft(_actualModel.ProductId, 1,
                UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
            Draw();
        }

        private void Craft()
        {
            // Inventory space is checked before resources, so a full inventory shows its notice
            // even when resources are also short.
            if (!_craftModule.CanPlaceInInventory(_actualModel))
            {
                SetInventoryFullNotification();
                return;
            }

            if (!_craftModule.ResourcesAvailable(_actualModel))
            {
                SetNotEnoughResourcesNotification();
                return;
            }

            // Draw then reads the craft state again. It reaches the CraftLaunched branch and the
            // slider tween if the module now reports an active process.
            _craftModule.Craft(_actualModel.ProductId);
            Draw();
        }

        private void RunCraftDelay()
        {
            // Only one tween runs at a time, so repeated draws during a craft leave the running
            // tween alone.
            if (_craftDelay != null) return;

            var craftState = _craftModule.GetState().ActiveProcess;
            var timestamp = SharedTime.GetTimestamp(true);
            // Timestamps are in milliseconds. If the end time is already past, the craft is
            // completed at once and no tween starts.
            var timerEnd = TimeSpan.FromMilliseconds(craftState.EndTimestamp - timestamp).TotalSeconds;

            if (timerEnd < 0)
            {
                _craftModule.CompleteCraft();
                return;
            }

            // The slider starts at the fraction already elapsed. With start 0, end 10000 and now
            // 4000 ms, it starts at 0.4 and tweens to 1 over the remaining 6 seconds.
            var fillAmount = (float)(timestamp - craftState.StartTimestamp) /
                             (craftState.EndTimestamp - craftState.StartTimestamp);

            _craftSlider.value = fillAmount;
            _craftDelay = DOTween.To(() => _craftSlider.value, x => _craftSlider.value = x,
                    1, (float)timerEnd)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    // _craftDelay is cleared before Draw, so a following craft can start a new
                    // tween.
                    _craftModule.CompleteCraft();
                    _craftDelay = null;
                    Draw();
                });
        }

        private void Open()
        {
            // Unlocking needs at least OpenCost skill points. There is no Draw here; the view
            // refreshes through the OnOpenRecipe event.
            if (_actualModel.OpenCost > _skillpointsModule.GetPoints())
            {
                SetNotEnoughPointsNotification();
                return;
            }

            _craftModule.OpenRecipe(_actualModel.ProductId);
        }

        public void SetModel(CraftRecipe recipe)
        {
            // A null recipe is rejected at once with an exception.
            if (recipe == null)
                throw new NullReferenceException("recipe cannot be null");

            _model = recipe;
            Draw();
        }

        /// <summary>
        /// All three notifications reuse the same notification data and differ only in the
        /// localized text key.
        /// </summary>
        private void SetInventoryFullNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("inventory_is_full"));
        }

        private void SetNotEnoughPointsNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("not_enough_points_to_study"));
        }

        private void SetNotEnoughResourcesNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("not_enough_resources"));
        }

        private void Draw()
        {
            // Inactive views skip drawing, and OnEnable draws them when they are shown again.
            if (!gameObject.activeInHierarchy)
                return;

            if (_actualModel == null)
                return;

            DrawProduct();
            DrawRecipe();
            DrawState();
        }

        private void DrawProduct()
        {
            var productItem = GetItem(_actualModel.ProductId);
            _productImage.sprite = productItem.LoadIcon();
            _titleLabel.text = GameLocalization.Localize(productItem.GetNameKey());
            _descriptionLabel.text = GameLocalization.Localize(productItem.GetDescriptionKey());
        }

        private void DrawRecipe()
        {
            var recipeElementModels = GetRecipeElementModelsModels();

            // Slots past the recipe's requirements receive null, and requirements past the slot
            // count are not shown. With 3 requirements and 5 slots, slots 3 and 4 get null.
            for (var i = 0; i < _recipeElements.Length; i++)
            {
                _recipeElements[i].SetModel(i >= recipeElementModels.Count ? null : recipeElementModels[i]);
            }
        }

        private IList<RecipeElementModel> GetRecipeElementModelsModels()
        {
            List<RecipeElementModel> models = new List<RecipeElementModel>();
            // Builds one model per requirement in the order Requirements enumerates. The owned
            // count is read from the inventory at draw time.
            foreach (var kvp in _actualModel.Requirements)
            {
                var model = new RecipeElementModel()
                {
                    Item = GetItem(kvp.Key),
                    NeededCount = kvp.Value,
                    OwnedCount = _inventoryModule.Count(kvp.Key),
                };
                models.Add(model);
            }

            return models;
        }

        private void DrawState()
        {
            var image = _craftButton.targetGraphic as Image;

            switch (GetViewState())
            {
                case ViewState.CraftAvailable:
                    image.sprite = _buttonEnabledSprite;
                    _craftButton.interactable = true;
                    _craftButton.gameObject.SetActive(true);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _craftSlider.gameObject.SetActive(false);
                    break;
                // The button stays clickable without resources, so pressing it runs Craft and
                // shows the not-enough-resources notice.
                case ViewState.NotEnoughResources:
                    image.sprite = _buttonDisabledSprite;
                    _craftButton.interactable = true;
                    _craftButton.gameObject.SetActive(true);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _craftSlider.gameObject.SetActive(false);
                    break;
                case ViewState.RecipeClosed:
                    _craftButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(true);
                    _craftSlider.gameObject.SetActive(false);
                    _openButtonLabel.text = _actualModel.OpenCost.ToString();
                    break;
                case ViewState.RestrictedByLevel:
                    _craftButton.gameObject.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(true);
                    _craftSlider.gameObject.SetActive(false);
                    // The level number is appended straight after the localized text.
                    _restrictedLabel.text = GameLocalization.Localize("required_level_key") + _actualModel.RequiredLevel;
                    break;
                // During a craft the button stays visible but not interactable, and the slider
                // tween starts unless one is already running.
                case ViewState.CraftLaunched:
                    _craftButton.gameObject.SetActive(true);
                    _craftButton.interactable = false;
                    _openButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(false);
                    _craftSlider.gameObject.SetActive(true);
                    RunCraftDelay();
                    break;
            }
        }

        private ViewState GetViewState()
        {
            // The order of checks sets precedence: an active craft comes first, then the level
            // requirement, then a closed recipe, then resources. So a locked recipe above the
            // player's level shows the level panel, not the open button.
            var craftState = _craftModule.GetState();
            if (craftState.ActiveProcess != null) return ViewState.CraftLaunched;

            if (_actualModel.RequiredLevel > _experienceModule.GetLvl()) return ViewState.RestrictedByLevel;
            if (!craftState.GetState(_actualModel.ProductId).IsOpened) return ViewState.RecipeClosed;
            if (!_craftModule.ResourcesAvailable(_actualModel)) return ViewState.NotEnoughResources;
            return ViewState.CraftAvailable;
        }

        private GameItem GetItem(string id)
        {
            return Definitions.Get<GameItem>(id);
        }

        /// <summary>
        /// Each state decides in DrawState which of the craft button, open button, level panel and
        /// slider are visible.
        /// </summary>
        private enum ViewState
        {
            CraftAvailable,
            NotEnoughResources,
            RecipeClosed,
            RestrictedByLevel,
            CraftLaunched
        }
    }
}
