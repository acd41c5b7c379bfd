/*
 * Drives whole game flows through the headless engine: each scene test starts a session with
 * Play.Start, taps HUD buttons or invokes buttons found by field name, steps frames so the UI and
 * modules react, and then asserts on the shared-logic modules. Most of them then call Play.Restart
 * and check that what they did (opened recipes, crafted items, repaired smelters, placed or
 * removed furniture and raft blocks) was kept across the restart. They end by asserting that
 * Exceptions is empty. The last two tests build shared logic with ConcreteSLCreater alone and
 * check module rules without any scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using CustomInput;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using TMPro;
using Core.Building;
using Core.Interactions;
using Core.Interactions.Concrete;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Views = SimpleUI.SimpleUI;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class CraftBuildTests : GameTest
    {
        /// <summary>
        /// Invokes the button's onClick listeners directly, without any pointer or raycast, then
        /// runs one frame so work that the listeners leave for the next update is done before the
        /// caller asserts.
        /// </summary>
        private static void Click(object owner, string button)
        {
            Field<Button>(owner, button).onClick.Invoke();
            Frames(1);
        }

        /// <summary>
        /// A count of zero or less runs no frame.
        /// </summary>
        private static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        // A tap on a button of the HUD.
        private static void Tap(string path)
        {
            // Transform.Find walks the path one '/'-separated child name at a time and returns
            // null for a missing name, so a wrong path fails the test with a
            // NullReferenceException from GetComponent.
            Views.Instance.Get<UI.PlayerControls.HUDView>().transform.Find(path).GetComponent<Button>().onClick.Invoke();
            Frames(1);
        }

        [Fact]
        public void J8_OpenARecipeForASkillPointCraftItAndResetForCoins()
        {
            var sl = Play.Start().SharedLogic;
            // Adding exactly the experience for level 2 grants one skill point, which the next
            // line checks; opening the recipe later spends it.
            sl.Get<ExperienceModule>().AddExp(sl.Get<ExperienceModule>().XpForLevel(2));
            Assert.Equal(1u, sl.Get<SkillpointsModule>().GetPoints());
            Play.Island("HomeLocation");
            Tap("Craft");
            var view = Views.Instance.Get<CraftView>();
            // The element's toggle is switched on directly to select the recipe that _recipeView
            // then shows and acts on.
            Field<Toggle>(view.GetRectOf("tool_pickaxe_stone").GetComponent<CraftElement>(), "_toggle").isOn = true;
            var recipe = Field<RecipeView>(view, "_recipeView");
            Click(recipe, "_openButton");
            Assert.True(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(0u, sl.Get<SkillpointsModule>().GetPoints());
            var inventory = sl.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 2);
            // After crafting, no stone is left and one pickaxe exists, so the recipe takes all 3
            // stone; the wood count is not checked.
            inventory.Add("res_stone", 3);
            Click(recipe, "_craftButton");
            Play.WaitForCraft();
            // RunUntil's result is asserted, so the test fails rather than hangs if the process
            // never clears.
            Assert.True(Engine.RunUntil(() => sl.Get<CraftModule>().GetState().ActiveProcess == null, 600));
            Assert.Equal(1, inventory.Count("tool_pickaxe_stone"));
            Assert.Equal(0, inventory.Count("res_stone"));

            // Everything after this line runs on the restored save: the opened recipe and the
            // crafted pickaxe must both still be there.
            sl = Play.Restart().SharedLogic;
            Assert.True(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("tool_pickaxe_stone"));
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            Views.Instance.Show<CraftView>();
            Engine.Frame();
            Click(Views.Instance.Get<CraftView>(), "_resetButton");
            // The reset asks for confirmation, so the dialog is looked up by type only after Click
            // has run its frame.
            Click(Object.FindObjectOfType<SimpleUI.YesNoDialog.YesNoDialog>(), "_yesButton");
            Assert.False(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Equal(1u, sl.Get<SkillpointsModule>().GetPoints());
            // Resetting charges 5 coins and gives back the one skill point, as the line above
            // checks.
            Assert.Equal(coins - 5, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Empty(Exceptions);
        }

        // A start may already land on the island (SceneLoader keeps its last scene): then Play.Island
        // loads it once more.
        private static void EnterHome()
        {
            // If the session already stands on the island, this loads it again; in both cases the
            // wait lasts until the scene is active and the smelter has spawned, because furniture
            // appears after the scene switch.
            Play.Island("HomeLocation");
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "HomeLocation" && Furniture("furniture_smelter") != null, 3000));
        }

        private static GameObject Furniture(string id)
        {
            // Returns the first tagged object whose FurnUnit has the id, or null; objects with the
            // Furniture tag but no FurnUnit are skipped, not dereferenced.
            return Array.Find(GameObject.FindGameObjectsWithTag("Furniture"), f => f.GetComponent<FurnUnit>() != null && f.GetComponent<FurnUnit>().GetID() == id);
        }

        [Fact]
        public void J13_J9_TheBrokenSmeltersBuildSiteTakesItsItemsThenSmeltsOnFuelAndSpeedsUp()
        {
            var sl = Play.Start().SharedLogic;
            EnterHome();
            var fabriques = sl.Get<FabriquesModule>();
            var smelter = Furniture("furniture_smelter").GetComponent<BoxInteraction>();
            Assert.Equal(FabriqueState.Broken, fabriques.GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);

            // Running the broken smelter's interaction opens its build-site trade, which the
            // CommonTrade lookup below relies on.
            smelter.Run(null);
            var trade = Object.FindObjectOfType<CommonTrade>();
            var inventory = sl.Get<PlayerInventoryModule>();
            inventory.Add("res_scrap_copper", 5);
            inventory.Add("res_rope", 2);
            var trades = sl.Get<ItemsTradeModule>();
            // Items are moved by their index in the player inventory into the open trade;
            // completing it takes 3 of the 5 copper (2 remain) and repairs the smelter.
            trades.AddItemsFromPlayerInvetory(trade.CurrentTradeIndex, inventory.GetIndexOf("res_scrap_copper"));
            trades.AddItemsFromPlayerInvetory(trade.CurrentTradeIndex, inventory.GetIndexOf("res_rope"));
            // One frame lets the trade view take in the added items before its complete button is
            // pressed.
            Engine.Frame();
            Click(trade, "_completeButton");
            Assert.Equal(FabriqueState.Normal, fabriques.GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);
            Assert.Equal(2, inventory.Count("res_scrap_copper"));

            // Once it is repaired, the same interaction opens the FabriqueView for this smelter
            // instead of the trade.
            smelter.Run(null);
            var view = Object.FindObjectOfType<FabriqueView>();
            Assert.Equal(smelter.Id, view.Fabriqueindex);
            Click(view, "_reciepeButton");
            // The recipe list lays out one child under Content per recipe, and the smelter offers
            // 2.
            Assert.Equal(2, Views.Instance.Get<SimpleUI.Recipies.ReciepesView>().transform.Find("Content").childCount);
            var storages = sl.Get<StoragesModule>();
            var oven = fabriques.GetConcreteFabriqueinfo(smelter.Id);
            var screen = Views.Instance.Get<InventoryView>();
            // Pressing the copper cell moves both remaining pieces into the oven's storage, yet
            // nothing smelts while there is no fuel.
            ItemsTests.Press(ItemsTests.Cell(screen, "res_scrap_copper"), 2);
            Engine.Frame();
            Assert.Equal(2, storages.Count(oven.InventoryId, "res_scrap_copper"));
            Assert.Null(oven.CurrentReciepeInProgress);
            inventory.Add("res_wood", 1);
            Engine.Frame();
            // The wood is dragged from its cell and dropped on the fire slot.
            var fire = Field<FabriqueSlot>(view, "_fireSlot");
            var wood = ItemsTests.Cell(screen, "res_wood");
            // CanRecieve is checked first, as a real drop would be, before RecieveGameItem takes
            // the wood.
            Assert.True(fire.CanRecieve(wood));
            fire.RecieveGameItem(wood);
            Engine.Frame();
            Assert.Equal("smelt_ingot_copper", oven.CurrentReciepeInProgress);
            // The remaining time reads 0 minutes and between 20 and 39 seconds, so a few frames of
            // drift do not fail the match.
            Assert.Matches("^0m [23][0-9]s$", Field<Text>(view, "_remainingTimeText").text);
            Assert.Equal("Speed up for 1", Field<Text>(view, "_speedUpText").text);
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            // Speeding up costs the 1 coin the label shows and finishes the ingot at once, so it
            // is already in the oven's storage.
            Click(view, "_speedUpButton");
            Assert.Equal(coins - 1, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(1, storages.Count(oven.InventoryId, "res_ingot_copper"));
            // Pressing the result slot moves the ingot to the player inventory, where the restart
            // below must still find it.
            ItemsTests.Press(Field<FabriqueSlot>(view, "_resultSlot"), 2);
            Assert.Equal(1, inventory.Count("res_ingot_copper"));

            sl = Play.Restart().SharedLogic;
            Assert.Equal(FabriqueState.Normal, sl.Get<FabriquesModule>().GetConcreteFabriqueinfo(smelter.Id).StateOfFabrique);
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("res_ingot_copper"));
            Assert.Empty(Exceptions);
        }

        // What the detector does on a hit (casts hit nothing here): it selects the interaction its type
        // registers there; the button of that type runs it.
        private static AbstractInteraction Hit(InteractionDetector detector, Transform hit)
        {
            // Interactions is indexed first by the detector's current type as an int, then by the
            // hit transform; SetSelected(true) is what fills the build panel's label that the
            // tests read next.
            var interaction = AbstractInteraction.Interactions[(int)Field<InteractionType>(detector, "_interactionType")][hit];
            interaction.SetSelected(true);
            return interaction;
        }

        [Fact]
        public void J12_PlaceAChestFromTheInventoryAndRemoveItOnlyWhenEmpty()
        {
            var sl = Play.Start().SharedLogic;
            EnterHome();
            var inventory = sl.Get<PlayerInventoryModule>();
            // A copper chest is also added; it is never placed, so after the restart it must still
            // be in the inventory.
            inventory.Add("furniture_box_wood", 1);
            inventory.Add("furniture_box_copper", 1);
            var shower = Object.FindObjectOfType<BuildingShower>();
            var panel = Field<GameObject>(shower, "_buildingPanel");
            Tap("Build");
            Assert.Equal(BuildingUIState.Show, shower.GetBuildingUIState());
            // Switching on the wood chest's toggle spawns an enabled FurnUnit preview, which the
            // next line finds as the only enabled one.
            Array.Find(panel.GetComponentsInChildren<FurnUnitUI>(), w => w.GetID() == "furniture_box_wood").GetToggle().isOn = true;
            var preview = Array.Find(Object.FindObjectsOfType<FurnUnit>(), f => f.enabled);
            // Physics casts hit nothing here: the test gives what a free anchor gives.
            Set(preview, "_correct", true);
            CustomButton.AllButtons["Build"].Release();
            Engine.Frame();
            // The flag is set again after the release's frame so that the placement, which
            // completes over the next frames, still sees a valid spot.
            Set(preview, "_correct", true);
            Frames(3);
            Assert.Equal(0, inventory.Count("furniture_box_wood"));
            // The placed chest raises the container count to 6; deleting the garden bed below
            // brings it to 5.
            Assert.Equal(6, sl.Get<FurnitureModule>().GetContainers().Length);

            // A copper chest picked, then delete turned on: the panel drops its preview, which the
            // removal's save would take for placed furniture.
            Array.Find(panel.GetComponentsInChildren<FurnUnitUI>(), w => w.GetID() == "furniture_box_copper").GetToggle().isOn = true;
            var copper = Array.Find(Object.FindObjectsOfType<FurnUnit>(), f => f.enabled);
            Assert.Equal("furniture_box_copper", copper.GetID());
            shower.transform.Find("Panel/DeleteTab/Toggle").GetComponent<Toggle>().isOn = true;
            Engine.Frame();
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
            // reference would not see.
            Assert.True(copper == null);
            var detector = GameObject.FindGameObjectWithTag("Player").GetComponent<InteractionDetector>();
            Assert.Equal(InteractionType.Destroy, Field<InteractionType>(detector, "_interactionType"));
            var garden = Hit(detector, Furniture("furniture_garden").transform);
            Assert.Equal("Garden bed", Field<TextMeshProUGUI>(shower.DeleteUI, "_textLabel").text);
            garden.Run(detector.gameObject);
            Frames(3);
            Assert.Null(Furniture("furniture_garden"));
            Assert.Equal(1, inventory.Count("furniture_garden"));
            Assert.Equal(5, sl.Get<FurnitureModule>().GetContainers().Length);
            Tap("Building/Panel/Close");
            Assert.Equal(BuildingUIState.Hide, shower.GetBuildingUIState());
            Assert.Equal(InteractionType.Default, Field<InteractionType>(detector, "_interactionType"));
            // The id is read from the placed wood chest, which is the first preview, so the
            // chest's storage can be tracked across the restart.
            var chest = preview.FurnitureId;
            Assert.True(sl.Get<StoragesModule>().Contains(chest));

            sl = Play.Restart().SharedLogic;
            EnterHome();
            Assert.Equal(5, GameObject.FindGameObjectsWithTag("Furniture").Length);
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("furniture_box_copper"));
            var placed = Furniture("furniture_box_wood");
            Assert.Equal(chest, placed.GetComponent<BoxInteraction>().Id);
            var storages = sl.Get<StoragesModule>();
            storages.Add(chest, "res_wood", 1);
            // FurnUnit refuses (it notifies the player, then throws, as the engine logs it).
            Assert.Throws<Exception>(() => placed.GetComponent<FurnRemoveInteraction>().Run(null));
            Engine.Frame();
            Assert.NotNull(Furniture("furniture_box_wood"));
            storages.Remove(chest, "res_wood", 1);
            placed.GetComponent<FurnRemoveInteraction>().Run(null);
            Frames(3);
            Assert.Null(Furniture("furniture_box_wood"));
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("furniture_box_wood"));
            Assert.False(storages.Contains(chest));
            // Removing the emptied chest returns it to the inventory, deletes its storage and
            // lowers the count from 5 to 4.
            Assert.Equal(4, sl.Get<FurnitureModule>().GetContainers().Length);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void J11_PlaceUpgradeAndRemoveRaftBlocksAndTheLayoutIsRebuiltOnTheNextStart()
        {
            var sl = Play.Start().SharedLogic;
            EnterHome();
            var saver = Object.FindObjectOfType<BuildSaver>();
            var units = saver.GetComponentsInChildren<BuildUnit>();
            // The home raft starts with 41 build units; the same count must come back after the
            // restart.
            Assert.Equal(41, units.Length);
            var inventory = sl.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 5);
            inventory.Add("res_plank", 2);
            inventory.Add("res_rope", 1);
            var containers = sl.Get<BuildModule>();

            var shower = Object.FindObjectOfType<BuildingShower>();
            var detector = GameObject.FindGameObjectWithTag("Player").GetComponent<InteractionDetector>();
            Tap("Build");
            // Opening the build panel puts the detector in Upgrade mode and shows only the upgrade
            // UI.
            Assert.Equal(InteractionType.Upgrade, Field<InteractionType>(detector, "_interactionType"));
            Assert.True(shower.UpgradeUI.gameObject.activeInHierarchy);
            Assert.False(shower.DeleteUI.gameObject.activeInHierarchy);
            var wall = Array.Find(units, u => u.GetPath() == "HalfWallWoodNew" && u.GetLevel() == 1);
            var upgrade = Hit(detector, wall.transform);
            // The label names the level the block will reach, so after the upgrade it moves from 2
            // to 3.
            Assert.Equal("Half wall (level 2)", Field<TextMeshProUGUI>(shower.UpgradeUI, "_textLabel").text);
            upgrade.Run(detector.gameObject);
            Frames(3);
            Assert.Equal("Half wall (level 3)", Field<TextMeshProUGUI>(shower.UpgradeUI, "_textLabel").text);
            Assert.Equal(2, wall.GetLevel());
            // The upgrade uses up the single rope and both planks, and the build module records
            // level 2 for this block.
            Assert.Equal(0, inventory.Count("res_rope"));
            Assert.Equal(0, inventory.Count("res_plank"));
            Assert.Equal(2, Array.Find(containers.GetContainers(), c => c.BuildID == wall.GetBuildID()).Level);

            var delete = shower.transform.Find("Panel/DeleteTab/Toggle").GetComponent<Toggle>();
            delete.isOn = true;
            Engine.Frame();
            Assert.Equal(InteractionType.Destroy, Field<InteractionType>(detector, "_interactionType"));
            Assert.True(shower.DeleteUI.gameObject.activeInHierarchy);
            Assert.False(shower.UpgradeUI.gameObject.activeInHierarchy);
            Assert.True(CustomButton.AllButtons["Delete"].gameObject.activeInHierarchy);
            Assert.False(CustomButton.AllButtons["Build"].gameObject.activeInHierarchy);
            // GetComponentsInChildren includes the unit itself, so a length of 1 means no block
            // hangs under it; units directly under the saver are excluded.
            var leaf = Array.Find(units, u => u.GetComponentsInChildren<BuildUnit>().Length == 1 && u.transform.parent != saver.transform);
            var remove = Hit(detector, leaf.transform);
            Assert.Equal("Foundation (level 2)", Field<TextMeshProUGUI>(shower.DeleteUI, "_textLabel").text);
            remove.Run(detector.gameObject);
            Frames(3);
            Assert.True(leaf == null);
            Assert.Equal(40, containers.GetContainers().Length);

            delete.isOn = false;
            Engine.Frame();
            // This looks through the units collected at the start for a level-1 block directly
            // under the saver; it becomes the neighbour for PlaceBeside.
            var found = Array.Find(units, u => u.transform.parent == saver.transform && u.GetLevel() == 1);
            var panel = Field<GameObject>(shower, "_buildingPanel");
            panel.GetComponentInChildren<BuildManager>().GetFound(true);
            Frames(2);
            // The new preview is the only BuildUnit at level 0; placing it raises it to 1, uses
            // one wood and brings the count back to 41.
            var preview = Array.Find(Object.FindObjectsOfType<BuildUnit>(), u => u.GetLevel() == 0);
            Play.PlaceBeside(preview, found);
            Frames(3);
            Assert.Equal(1, preview.GetLevel());
            Assert.Equal(4, inventory.Count("res_wood"));
            Assert.Equal(41, containers.GetContainers().Length);
            // A save while the next preview hangs snapped under the foundation, as the engine's cast puts
            // it, stores it as a level-0 entry, which the next start skips.
            Array.Find(Object.FindObjectsOfType<BuildUnit>(), u => u.GetLevel() == 0).transform.SetParent(found.transform);
            BuildManager.SaveBuilds();
            Tap("Building/Panel/Close");
            Assert.Equal(InteractionType.Default, Field<InteractionType>(detector, "_interactionType"));

            sl = Play.Restart().SharedLogic;
            EnterHome();
            units = Object.FindObjectOfType<BuildSaver>().GetComponentsInChildren<BuildUnit>();
            Assert.Equal(41, units.Length);
            // Containers still holds the module from before the restart, so the rebuilt level-2
            // blocks are counted against the levels that were recorded then.
            Assert.Equal(Array.FindAll(containers.GetContainers(), c => c.Level == 2).Length, Array.FindAll(units, u => u.GetLevel() == 2).Length);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ARecipeIsNeitherOpenedWithoutSkillPointsNorCraftedWithoutItsItems()
        {
            var sl = Play.Start().SharedLogic;
            Views.Instance.Show<CraftView>();
            Engine.Frame();
            var view = Views.Instance.Get<CraftView>();
            var recipe = Field<RecipeView>(view, "_recipeView");
            Field<Toggle>(view.GetRectOf("tool_pickaxe_stone").GetComponent<CraftElement>(), "_toggle").isOn = true;
            // With no skill points, the open button changes nothing and a direct OpenRecipe call
            // throws.
            Click(recipe, "_openButton");
            Assert.False(sl.Get<CraftModule>().IsRecipeOpened("tool_pickaxe_stone"));
            Assert.Throws<Exception>(() => sl.Get<CraftModule>().OpenRecipe("tool_pickaxe_stone"));

            Field<Toggle>(view.GetRectOf("tool_axe_stone").GetComponent<CraftElement>(), "_toggle").isOn = true;
            Click(recipe, "_craftButton");
            // Crafting without the recipe's items, from the button or from the module, leaves no
            // active process.
            sl.Get<CraftModule>().Craft("tool_axe_stone");
            Assert.Null(sl.Get<CraftModule>().GetState().ActiveProcess);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void AnOvenDoesNotStartWithoutSomethingThatBurns()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var fabriques = sl.Get<FabriquesModule>();
            var storages = sl.Get<StoragesModule>();
            // The smelter is registered already repaired, and only its storage is filled, with no
            // view or scene involved.
            var oven = fabriques.GetConcreteFabriqueinfo(fabriques.RegisterNew("furniture_smelter", FabriqueState.Normal));
            storages.Add(oven.InventoryId, "res_scrap_copper", 2);
            Assert.Null(oven.CurrentReciepeInProgress);
            storages.Add(oven.InventoryId, "res_stone", 1);
            // The stone lands at index 1, after the copper, and still no recipe starts, so stone
            // does not count as fuel.
            Assert.Equal("res_stone", storages.GetAt(oven.InventoryId, 1).ItemId);
            Assert.Null(oven.CurrentReciepeInProgress);
        }

        [Fact]
        public void ABuildSiteTakesTheQuestItemsItNeedsFromTheMailboxAndIsNotCompletedShort()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var trades = sl.Get<ItemsTradeModule>();
            var mail = sl.Get<MailStorageModule>();
            mail.AddItem("quest_message_bottle", 2, "test");
            var trade = trades.RegisterTrade("trade_level_4");
            trades.AutoAddItemsFromMailStorage(trade);
            // Of the 2 bottles in the mailbox, only 1 is taken into the trade.
            Assert.Equal(1, mail.GetItemCountByID("quest_message_bottle"));
            // CompleteTrade returns false because the trade is not complete with only what the
            // mailbox supplied.
            Assert.False(trades.CompleteTrade(trade));
        }
    }
}
