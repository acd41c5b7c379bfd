/*
 * Builds and maintains the crafting screen: a grid of CraftElement cells, one per recipe state
 * from CraftModule, padded with blank cells, plus a skill point label and reset and close buttons.
 * Awake gets the modules, subscribes to events and caches recipes by product id. Start then builds
 * the cells, which rely on that cache. Each cell's state comes from player level, the opened flag
 * and skill points. Module events and level-ups rebuild cell models in place, and a selected cell
 * calls NotifyOnSelect to show its recipe in RecipeView.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using JM.LinqFaster;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    public class CraftView : MonoBehaviour
    {
        [SerializeField] private GridLayoutGroup _togglesGrid;
        [SerializeField] private ToggleGroup _toggleGroup;
        [SerializeField] private CraftElement _prefab;
        [SerializeField] private Transform _craftElementContentRoot;
        [SerializeField] private Sprite _activeBgSprite;
        [SerializeField] private Sprite _inactiveBgSprite;
        [SerializeField] private RecipeView _recipeView;
        [SerializeField] private Button _resetButton;
        [SerializeField] private TextMeshProUGUI _skillpointsLabel;
        [SerializeField] private Button _closeButton;

        /// <summary>
        /// Real recipe cells keyed by product id; blank padding cells are never added, so updates
        /// skip them.
        /// </summary>
        private readonly IDictionary<string, CraftElement> _craftElements = new Dictionary<string, CraftElement>();

        /// <summary>
        /// Keyed by ProductId. Adding a duplicate ProductId throws in CacheRecipes.
        /// </summary>
        private readonly IDictionary<string, CraftRecipe> _recipeCache = new Dictionary<string, CraftRecipe>();

        private CraftModule _craftModule;
        private ExperienceModule _experienceModule;
        private SkillpointsModule _skillpointsModule;
        private const int _resetCraftCost = 5;

        public string CurrentSelected { get; private set; }

        private void Awake()
        {
            _craftModule = UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
            _experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
            _skillpointsModule = UnitySharedLogic.Instance.SharedLogic.Get<SkillpointsModule>();
            BindEvents();
            CacheRecipes();
            SetupButtons();
        }

        public RectTransform GetCloseButtonRect() => _closeButton.GetComponent<RectTransform>();

        private void Start()
        {
            FillElements();
            DrawSkillpoints();
        }

        private void BindEvents()
        {
            _craftModule.OnOpenRecipe += OpenRecepieHandler;
            _craftModule.OnWatch += UpdateView;
            // These two EventManager subscriptions are not removed in OnDestroy. Their handlers
            // therefore check this == null, which Unity's overloaded equality makes true once the
            // component is destroyed.
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<LevelUpEvent>(LevelUpHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<SkillPointsUpdateEvent>(OnPointsUpdate);
            _craftModule.OnReset += UpdateAllViews;
        }

        private void OnDestroy()
        {
            _craftModule.OnOpenRecipe -= OpenRecepieHandler;
            _craftModule.OnWatch -= UpdateView;
            _craftModule.OnReset -= UpdateAllViews;
        }

        private void LevelUpHandler(LevelUpEvent eventData)
        {
            if (this == null) return;
            UpdateAllViews();
        }

        /// <summary>
        /// Builds a fresh model for each real cell, because level, opened flags and points can all
        /// change one cell's state.
        /// </summary>
        private void UpdateAllViews()
        {
            foreach (var element in _craftElements)
            {
                element.Value.SetModel(GetElementModel(GetRecipe(element.Key)));
            }
        }

        private void OpenRecepieHandler(string recipeId)
        {
            UpdateAllViews();
        }

        /// <summary>
        /// Throws if recipeId has no cell, because the dictionary indexer is used.
        /// </summary>
        private void UpdateView(string recipeId)
        {
            var recipe = GetRecipe(recipeId);
            _craftElements[recipeId].SetModel(GetElementModel(recipe));
        }

        private void OnPointsUpdate(SkillPointsUpdateEvent eventData)
        {
            if (this == null) return;
            DrawSkillpoints();
        }

        private void CacheRecipes()
        {
            foreach (var recipe in Definitions.GetAll<CraftRecipe>())
            {
                _recipeCache.Add(recipe.ProductId, recipe);
            }
        }

        private void SetupButtons()
        {
            _closeButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                MasterAudio.PlaySound("GUI (1)");
            });
            _resetButton.onClick.AddListener(() =>
            {
                ResetButtonHandler();
                MasterAudio.PlaySound("GUI (1)");
            });
        }

        /// <summary>
        /// If either condition fails, the button does nothing beyond the sound its listener plays.
        /// </summary>
        private void ResetButtonHandler()
        {
            if (_craftModule.CanReset && _craftModule.HasSpentSkillPoints)
            {
                YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("reset_craft_title"),
                    string.Format(GameLocalization.Localize("reset_craft_text"), _resetCraftCost),
                    GameLocalization.Localize("yes_button_key"), PayAndReset,
                    GameLocalization.Localize("no_button_key"), () => { });
            }
        }

        /// <summary>
        /// The reset and the InAppPurchase report happen only when SpendMoney succeeds.
        /// </summary>
        private void PayAndReset()
        {
            if (UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().SpendMoney(_resetCraftCost))
            {
                _craftModule.Reset();
                Anal.AnalManager.InAppPurchase("SkillReset", "SkillReset", 1, _resetCraftCost, "Coin");
            }
        }

        /// <summary>
        /// Recipe states without a cached definition are logged and skipped. Padding and the
        /// default selection happen only after all real cells exist.
        /// </summary>
        private void FillElements()
        {
            foreach (var state in _craftModule.GetState().RecipeStates)
            {
                _recipeCache.TryGetValue(state.RecipeId, out var recipe);
                if (recipe == null)
                {
                    Debug.LogError("Not found def:" + state.RecipeId);
                }
                else
                {
                    CraftElementModel model = GetElementModel(recipe);
                    _craftElements.Add(recipe.ProductId, GenerateCraftElement(model));
                }
            }

            FillEmptyCraftElementsToNearestMult();
            SelectElement();
        }

        /// <summary>
        /// Pads the grid to at least four full rows, and beyond that to a full last row. With 5
        /// columns and 12 cells, 20 - 12 = 8 blanks are added; with 23 cells, 23 % 5 = 3, so 2 are
        /// added; with 25 cells none are added.
        /// </summary>
        private int GetCraftElementsDeltaFill()
        {
            var columns = _togglesGrid.constraintCount;
            var fill = _craftElements.Count;
            var fourRows = columns * 4;
            return fourRows >= fill ? fourRows - fill : GetDeltaToNearestMult(fill, columns);
        }

        /// <summary>
        /// A remainder of 0 gives 0, so an exact multiple needs no padding.
        /// </summary>
        private static int GetDeltaToNearestMult(int dividend, int divider)
        {
            var rest = dividend % divider;

            return rest > 0 ? divider - rest : -rest;
        }

        private CraftElement GenerateCraftElement(CraftElementModel model)
        {
            var craftElement = Instantiate(_prefab, Vector3.zero, Quaternion.identity, _craftElementContentRoot)
                .GetComponent<CraftElement>();
            craftElement.SetModel(model);
            return craftElement;
        }

        private void GenerateEmptyCraftElement() =>
            GenerateCraftElement(new CraftElementModel()
            {
                BackgroundSprite = _inactiveBgSprite,
                RecipeState = CraftElementState.Empty,
                ToggleGroup = _toggleGroup,
                RootView = this
            });

        private void FillEmptyCraftElementsToNearestMult()
        {
            // The bound is recomputed each pass, but it stays fixed because blank cells do not
            // change _craftElements.Count.
            for (var i = 0; i != GetCraftElementsDeltaFill(); i++)
            {
                GenerateEmptyCraftElement();
            }
        }

        private CraftElementModel GetElementModel(CraftRecipe recipe)
        {
            return new CraftElementModel()
            {
                BackgroundSprite = recipe.RequiredLevel <= _experienceModule.GetLvl() ? _activeBgSprite : _inactiveBgSprite,
                Item = Definitions.Get<GameItem>(recipe.ProductId),
                RecipeState = GetElementState(recipe),
                ToggleGroup = _toggleGroup,
                RootView = this
            };
        }

        /// <summary>
        /// The checks run in order and the first match wins. For example, with RequiredLevel 5 at
        /// player level 3, the result is Unavailable even if the recipe is opened. An opened recipe
        /// reports Opened whatever the skill points. Otherwise, OpenCost 3 with 4 points gives
        /// CanOpen, and with 2 points gives CantOpen.
        /// </summary>
        private CraftElementState GetElementState(CraftRecipe recipe)
        {
            _craftModule.GetState().GetState(recipe.ProductId);
            if (recipe.RequiredLevel > _experienceModule.GetLvl())
            {
                return CraftElementState.Unavailable;
            }

            if (_craftModule.GetStateUnsafe().GetState(recipe.ProductId).IsOpened)
            {
                return CraftElementState.Opened;
            }

            if (recipe.OpenCost <= _skillpointsModule.GetPoints())
            {
                return CraftElementState.CanOpen;
            }

            return CraftElementState.CantOpen;
        }

        /// <summary>
        /// Only runs when no toggle is on. It picks the cell of the active process's result,
        /// otherwise the first cell. First throws if there are no real cells, and the ResultId must
        /// have a cell.
        /// </summary>
        private void SelectElement()
        {
            if (!_toggleGroup.AnyTogglesOn())
            {
                var state = _craftModule.GetState();
                var defaultViewCraftElement = _craftElements.Values.First();
                if (state.ActiveProcess != null)
                {
                    defaultViewCraftElement = _craftElements[state.ActiveProcess.ResultId];
                }

                var toggle = defaultViewCraftElement.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggle.isOn = true;
                }
            }
        }

        private void DrawSkillpoints()
        {
            _skillpointsLabel.text = IntToStringCacher.GetString(_skillpointsModule.GetPoints());
        }

        /// <summary>
        /// Selection first updates CurrentSelected and RecipeView, then marks the recipe watched
        /// only if its state exists and is not yet watched.
        /// </summary>
        public void NotifyOnSelect(string recipeId)
        {
            CurrentSelected = recipeId;
            _recipeView.SetModel(GetRecipe(recipeId));
            var recipeState = _craftModule.GetState().RecipeStates.Find(r => r.RecipeId == recipeId);
            if (recipeState != null && recipeState.IsWatched == false)
            {
                _craftModule.MarkAsWatched(recipeId);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for ids that are not ProductIds in the cache. The message
        /// uses a rich-text color tag.
        /// </summary>
        private CraftRecipe GetRecipe(string id)
        {
            if (!_recipeCache.ContainsKey(id))
            {
                throw new KeyNotFoundException($"Not found key <color=red>{id}</color> in cache!");
            }
            else
            {
                return _recipeCache[id];
            }
        }

        /// <summary>
        /// Linear scan over the cells. It throws if the id has no real cell.
        /// </summary>
        public RectTransform GetRectOf(string reciepeId)
        {
            foreach (var pair in _craftElements)
            {
                if (pair.Key == reciepeId)
                {
                    return pair.Value.GetComponent<RectTransform>();
                }
            }
            throw new Exception("not found reciepe with id in craft view " + reciepeId);
        }

        public RectTransform GetRectOfCraftButton() => _recipeView.GetCraftButtonRect();
    }
}
