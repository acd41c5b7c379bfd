using System;
using System.Collections.Generic;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CraftBuildTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(object owner, string button)
        {
            Field<Button>(owner, button).onClick.Invoke();
            Engine.Frame();
        }

        [Fact]
        public void J8_OpenARecipeForASkillPointCraftItAndResetForCoins()
        {
            var sl = Play.Start().SharedLogic;
            sl.Get<ExperienceModule>().AddExp(sl.Get<ExperienceModule>().XpForLevel(2));
            Assert.Equal(1u, sl.Get<SkillpointsModule>().GetPoints());
            var button = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CraftButton")).GetComponent<CraftButton>();
            Engine.Frame();
            Click(button, "_button");
            var view = SimpleUI.SimpleUI.Instance.Get<CraftView>();
            Field<Toggle>(view.GetRectOf("tool_pickaxe_stone").GetComponent<CraftElement>(), "_toggle").isOn = true;
            var recipe = Field<RecipeView>(view, "_recipeView");
            Click(recipe, "_openButton");
            Assert.True(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(0u, sl.Get<SkillpointsModule>().GetPoints());
            var inventory = sl.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 2);
            inventory.Add("res_stone", 3);
            Click(recipe, "_craftButton");
            Assert.NotNull(sl.Get<CraftModule>().GetState().ActiveProcess);
            Assert.True(Engine.RunUntil(() => sl.Get<CraftModule>().GetState().ActiveProcess == null, 600));
            Assert.Equal(1, inventory.Count("tool_pickaxe_stone"));
            Assert.Equal(0, inventory.Count("res_stone"));

            sl = Play.Restart().SharedLogic;
            Assert.True(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("tool_pickaxe_stone"));
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            SimpleUI.SimpleUI.Instance.Show<CraftView>();
            Engine.Frame();
            Click(SimpleUI.SimpleUI.Instance.Get<CraftView>(), "_resetButton");
            Click(UnityEngine.Object.FindObjectOfType<SimpleUI.YesNoDialog.YesNoDialog>(), "_yesButton");
            Assert.False(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(1u, sl.Get<SkillpointsModule>().GetPoints());
            Assert.Equal(coins - 5, sl.Get<MoneyModule>().GetMoneyAmount());
        }
    }
}
