/*
 * Manages crafting: the player spends skill points to open recipes, starts one timed craft when
 * the product fits and the ingredients are present, and collects the product once its end time
 * passes. AfterSetState caches the skill point, inventory and experience modules that the commands
 * use and rebuilds the per-recipe states from the recipe definitions. Reset refunds the points
 * spent on opened recipes and restores the defaults, but only while no craft runs. Events tell
 * listeners about each change.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::SharedLogic.ConcreteSharedLogic.src.Items;
    using global::SharedLogic.SharedLogic.src.Core;
    using global::ConcreteSharedLogic.src.Items;
    using global::ConcreteSharedLogic.src.Modules;
    using global::ConcreteSharedLogic.Modules;
    using global::SharedLogic.Core;

    public class CraftModule : ModuleBase<CraftState>
    {
        private SkillpointsModule _skillpointsModule;
        private PlayerInventoryModule _inventoryModule;
        private ExperienceModule _experienceModule;

        /// <summary>
        /// Each event starts with an empty handler, so Invoke works even with no subscribers.
        /// </summary>
        public event Action<string> OnOpenRecipe = a => { };
        public event Action<string> OnWatch = a => {};
        public event Action OnCompleteCraft = () => {};
        public event Action OnReset = () => {};

        /// <summary>
        /// True when any recipe the player opened, and that is not open by default, has a cost
        /// above zero.
        /// </summary>
        public bool HasSpentSkillPoints => CalcOpenedRecipiesSkillPoints() > 0;
        public bool CanReset => State.ActiveProcess == null;

        public CraftModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        public CraftState GetStateUnsafe()
        {
            return State;
        }

        [SharedLogicCommand]
        internal void OpenRecipe(string recipeId)
        {
            // If no recipe state has this id, state is null and reading IsOpened throws; a recipe
            // that is already open is left as is and costs nothing.
            var state = State.GetState(recipeId);
            if (!state.IsOpened)
            {
                var def = GetDefinitionById(recipeId);
                // The check throws before anything changes, so a failed open keeps both the points
                // and the recipe state.
                if (_skillpointsModule.GetPoints() < def.OpenCost) throw new Exception("Not enough points");
                state.IsOpened = true;
                _skillpointsModule.Consume((uint)def.OpenCost);
                OnOpenRecipe.Invoke(recipeId);
            }
        }

        [SharedLogicCommand]
        internal void Craft(string recipeId)
        {
            // Only one craft runs at a time; a call while one is active, or when a check fails,
            // does nothing.
            if (State.ActiveProcess == null)
            {
                var recipe = GetDefinitionById(recipeId);
                if (CanPlaceInInventory(recipe) && ResourcesAvailable(recipe))
                {
                    // Times are in milliseconds: a start of 1,000,000 with CraftTimeInSeconds 30
                    // gives an end of 1,030,000.
                    var activeCraft = new ActiveCraft()
                    {
                        ResultId = recipe.ProductId,
                        StartTimestamp = SharedTime.GetTimestamp(),
                        EndTimestamp = SharedTime.GetTimestamp() + (recipe.CraftTimeInSeconds * 1000)
                    };
                    State.ActiveProcess = activeCraft;
                }
            }
        }

        /// <summary>
        /// Counts the slots that using up the ingredients would free, converts them to product
        /// units and adds the product's current free room. An ingredient with StackSize 1 frees
        /// req.Value slots, and a stackable one counts only when the inventory reports a stack of
        /// it at or below the required amount. For example, two single-item ingredients of 1 each
        /// give 2 slots, times a product stack size of 10 gives 20, and with 5 free this makes 25,
        /// which covers a Count of 3.
        /// </summary>
        internal bool CanPlaceInInventory(CraftRecipe craftRecipe)
        {
            var freeSpace = 0;
            foreach (var req in craftRecipe.Requirements)
            {
                var requirementItem = Definitions.Get<GameItem>(req.Key);
                if (requirementItem.StackSize == 1)
                {
                    freeSpace += req.Value;
                }
                else
                {
                    bool existAnyStackWithThisItem =
                        SharedLogic.Get<PlayerInventoryModule>().AnyStackLessOrEqual(requirementItem.Id, req.Value);
                    if (existAnyStackWithThisItem)
                    {
                        freeSpace += req.Value;
                    }
                }
            }
            freeSpace *= Definitions.Get<GameItem>(craftRecipe.ProductId).StackSize;
            return freeSpace + SharedLogic.Get<PlayerInventoryModule>().FreeCountFor(craftRecipe.ProductId) >= craftRecipe.Count;
        }

        /// <summary>
        /// Stops at the first ingredient the inventory holds too little of; a recipe with no
        /// requirements always passes.
        /// </summary>
        public bool ResourcesAvailable(CraftRecipe recipe)
        {
            foreach (var req in recipe.Requirements)
            {
                if (_inventoryModule.Count(req.Key) < req.Value)
                {
                    return false;
                }
            }
            return true;
        }

        [SharedLogicCommand]
        internal void CompleteCraft()
        {
            // Nothing happens until the end time is reached, so calling early is harmless.
            var active = State.ActiveProcess;
            if(active != null && SharedTime.GetTimestamp() >= active.EndTimestamp)
            {
                // The ingredients were only checked in Craft, so they are taken here, when the
                // craft completes; ResultId holds the ProductId that identifies the recipe.
                State.ActiveProcess = null;
                var recipe = GetDefinitionById(active.ResultId);
                foreach (var req in recipe.Requirements)
                {
                    _inventoryModule.Remove(req.Key, req.Value);
                }
                _inventoryModule.Add(recipe.ProductId, recipe.Count, collectedCount: 0, durabilityMult: 1f);
                OnCompleteCraft.Invoke();
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Craft, recipe.ProductId, recipe.Count);
            }
        }

        [SharedLogicCommand]
        internal void Reset()
        {
            if (CanReset)
            {
                // The refund must come first, because it is computed from the current opened
                // flags, and after the reset those fall back to the defaults, which would make the
                // refund zero.
                SpentSkillPointsBack();
                MakeDefaultStateProtected();
                OnReset.Invoke();
            }
        }

        internal void SpentSkillPointsBack()
        {
            var amountToReturn = (uint) CalcOpenedRecipiesSkillPoints();
            _skillpointsModule.AddPoints(amountToReturn);
        }

        [SharedLogicCommand]
        internal void MarkAsWatched(string id)
        {
            // An unknown id throws, and a player below LvlToOpen leaves the flag unset with no
            // event.
            var recipeState = State.RecipeStates.Find(r=>r.RecipeId == id);
            if (recipeState == null)
                throw new NullReferenceException("Not found recipe with id:" + id);
            if (_experienceModule.GetLvl() >= recipeState.LvlToOpen)
            {
                recipeState.IsWatched = true;
                OnWatch.Invoke(id);
            }
        }
        
        /// <summary>
        /// An id with no recipe state counts as not opened.
        /// </summary>
        public bool IsRecipeOpened(string id)
        {
            foreach (var recipeState in State.RecipeStates)
            {
                if (recipeState.RecipeId == id)
                {
                    return recipeState.IsOpened;
                }
            }
            return false;
        }

        /// <summary>
        /// Recipes are identified by their ProductId, so every recipeId in this module is a product
        /// id.
        /// </summary>
        private CraftRecipe GetDefinitionById(string recipeId)
        {
            return Definitions.GetAll<CraftRecipe>().Find(r => r.ProductId == recipeId);
        }
        public CraftState GetState()
        {
            return State;
        }

        /// <summary>
        /// Keeps one state per defined recipe and carries over the opened and watched flags from
        /// saved entries with the same id. Saved entries for recipes that are no longer defined are
        /// dropped, and newly defined recipes start at their default open flag. This expects
        /// State.RecipeStates to be non-null.
        /// </summary>
        protected override void AfterSetState()
        {
            base.AfterSetState();
            _skillpointsModule = SharedLogic.Get<SkillpointsModule>();
            _inventoryModule = SharedLogic.Get<PlayerInventoryModule>();
            _experienceModule = SharedLogic.Get<ExperienceModule>();


            var recipes = Definitions.GetAll<CraftRecipe>();

            var recipesStates = new List<RecipeState>();
            foreach (var recipe in recipes)
            {
                var currentRecipeState = new RecipeState()
                {
                    IsOpened = recipe.IsOpened,
                    RecipeId = recipe.ProductId,
                };
                var oldState = State.RecipeStates.FirstOrDefault(c => c.RecipeId == recipe.ProductId);
                if (oldState != null)
                {
                    currentRecipeState.IsOpened = oldState.IsOpened;
                    currentRecipeState.IsWatched = oldState.IsWatched;
                }
                recipesStates.Add(currentRecipeState);
            }
            State.RecipeStates = recipesStates;
        }

        /// <summary>
        /// Only recipes the player opened count, not those open by default, and ids without a
        /// definition are skipped. With A (cost 3) and B (cost 5) opened by the player and C open
        /// by default, the result is 8.
        /// </summary>
        public int CalcOpenedRecipiesSkillPoints()
        {
            var skillPoints = 0;
            foreach (var recipeState in State.RecipeStates)
            {
                if (recipeState.IsOpened)
                {
                    var def = GetDefinitionById(recipeState.RecipeId);
                    if (def != null && !def.IsOpened)
                    {
                        skillPoints += def.OpenCost;
                    }
                }
            }
            return skillPoints;
        }
        /// <summary>
        /// Every recipe starts at its definition's open flag, unwatched, with no active craft.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            var recipes = Definitions.GetAll<CraftRecipe>();

            var recipesStates = new List<RecipeState>();
            foreach (var recipe in recipes)
            {
                var currentRecipeState = new RecipeState()
                {
                    IsOpened = recipe.IsOpened,
                    RecipeId = recipe.ProductId,
                };
                recipesStates.Add(currentRecipeState);
            }
            State = new CraftState { RecipeStates = recipesStates };
        }
    }
}
