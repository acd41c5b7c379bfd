/*
 * Serialized craft state: the open and watched flags for each recipe, plus the one active craft,
 * which is null when idle. GetState returns null for an unknown recipe id.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System.Collections.Generic;
    using MessagePack;

    [MessagePackObject]
    public sealed class CraftState
    {
        [Key(0)]
        public List<RecipeState> RecipeStates;
        [Key(1)]
        public ActiveCraft ActiveProcess;

        public RecipeState GetState(string recipeId) => RecipeStates.Find(r => r.RecipeId == recipeId);
    }
}
