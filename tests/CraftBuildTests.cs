using System;
using System.Collections.Generic;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using Core.Building;
using Core.Interactions.Concrete;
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
        private static GameObject Furniture(string id)
        {
            return Array.Find(GameObject.FindGameObjectsWithTag("Furniture"), f => f.GetComponent<FurnUnit>().GetID() == id);
        }

        [Fact]
        public void J13_J9_TheBrokenSmeltersBuildSiteTakesItsItemsThenSmeltsOnFuelAndSpeedsUp()
        {
            var logs = new List<string>();
            Application.LogCallback cb = (c, s, t) => { if (t == LogType.Exception && !s.Contains("MiniMapReceiver") && !s.Contains("IslandBox")) logs.Add(c + "\n" + s); };
            Application.logMessageReceived += cb;
            var sl = Play.Start().SharedLogic;
            Play.Island("HomeLocation");
            var fabriques = sl.Get<FabriquesModule>();
            var smelter = Furniture("furniture_smelter").GetComponent<BoxInteraction>();
            Assert.Equal(FabriqueState.Broken, fabriques.GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);

            smelter.Run(null);
            var trade = UnityEngine.Object.FindObjectOfType<CommonTrade>();
            Assert.NotNull(trade);
            var inventory = sl.Get<PlayerInventoryModule>();
            inventory.Add("res_scrap_copper", 5);
            inventory.Add("res_rope", 2);
            var trades = sl.Get<ItemsTradeModule>();
            trades.AddItemsFromPlayerInvetory(trade.CurrentTradeIndex, inventory.GetIndexOf("res_scrap_copper"));
            trades.AddItemsFromPlayerInvetory(trade.CurrentTradeIndex, inventory.GetIndexOf("res_rope"));
            Engine.Frame();
            Click(trade, "_completeButton");
            Assert.Equal(FabriqueState.Normal, fabriques.GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);
            Assert.Equal(2, inventory.Count("res_scrap_copper"));

            smelter.Run(null);
            var view = UnityEngine.Object.FindObjectOfType<FabriqueView>();
            Assert.Equal(smelter.Id, view.Fabriqueindex);
            var storages = sl.Get<StoragesModule>();
            var oven = fabriques.GetConcreteFabriqueinfo(smelter.Id);
            storages.Swap(0, oven.InventoryId, inventory.GetIndexOf("res_scrap_copper"), 0);
            Engine.Frame();
            Assert.Null(oven.CurrentReciepeInProgress);
            inventory.Add("res_wood", 1);
            storages.Swap(0, oven.InventoryId, inventory.GetIndexOf("res_wood"), 1);
            Engine.Frame();
            Assert.Equal("smelt_ingot_copper", oven.CurrentReciepeInProgress);
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            Click(view, "_speedUpButton");
            Assert.True(sl.Get<MoneyModule>().GetMoneyAmount() < coins);
            Assert.Equal(1, storages.Count(oven.InventoryId, "res_ingot_copper"));
            storages.TakeAllFromConcreteStackToPlayerInventory(oven.InventoryId, 2);
            Assert.Equal(1, inventory.Count("res_ingot_copper"));

            sl = Play.Restart().SharedLogic;
            Assert.Equal(FabriqueState.Normal, sl.Get<FabriquesModule>().GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("res_ingot_copper"));
            Application.logMessageReceived -= cb;
            Assert.Empty(logs);
        }
    }
}
