/*
 * Drives the game end to end through its real UI and shared logic. Each test starts a game and
 * enters the HomeLocation island, then presses buttons, fakes touches and fires animation events
 * before checking the quest, daily reward and tutorial modules. Small helpers press a named child
 * button and let frames pass, hold the joystick forward with a fake touch, and call a method by
 * reflection. Most tests end by asserting that no exceptions were recorded, then call Play.Restart
 * to confirm the progress was saved. The last test leaves the engine out and drives QuestModule
 * through statistics alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Interactions.Concrete;
using CustomInput;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Quests = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class ProgressTests : GameTest
    {
        // An animation event: the engine calls the method it names.
        private static void Event(object target, string method, params object[] args) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        // A finger on the screen holds the joystick forward.
        private static void Push(CustomJoyStick stick)
        {
            // The added touch stands for the held finger; the tutorial test clears Input.Touches
            // whenever the walk must stop.
            Input.Touches.Add(new Touch());
            stick.OnPointerDown(new PointerEventData(null) { position = new Vector2(100, 100) });
            // Dragging 80 units up from the press point, from (100,100) to (100,180), pushes the
            // stick straight along its vertical axis, which is forward.
            stick.OnDrag(new PointerEventData(null) { position = new Vector2(100, 180) });
        }

        /// <summary>
        /// Finds the button by a path relative to the view and runs its onClick listeners directly.
        /// Transform.Find returns null on a wrong path, so the following GetComponent call then
        /// throws.
        /// </summary>
        private static void Click(Component view, string path)
        {
            view.transform.Find(path).GetComponent<Button>().onClick.Invoke();
            // A predicate that never holds makes RunUntil run its full count of five frames, so
            // the UI's reactions to the click settle before the caller checks them.
            Engine.RunUntil(() => false, 5);
        }

        [Fact]
        public void AQuestIsTakenProgressesFromHarvestAndPaysItsReward()
        {
            // Play.Start builds a fresh game and Play.Island loads the island. The hundred idle
            // frames give the start quest time to become tracked and its HUD panel time to fill.
            var game = Play.Start();
            Play.Island("HomeLocation");
            var quests = game.SharedLogic.Get<QuestModule>();
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            Engine.RunUntil(() => false, 100);
            Assert.True(quests.GetQuestState(Quests.IsTracked, "home_island_start_quest"));
            // The start quest has a single condition, so the HUD shows exactly one condition row.
            Assert.Single(hud.transform.Find("QuestPanel/Conditions").GetComponentsInChildren<QuestConditionHUD>());

            // Opening the quest window marks the quest as seen, which is asserted a few lines
            // below.
            Click(hud, "Quest");
            var view = SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>();
            Assert.True(view.gameObject.activeSelf);
            Assert.Single(view.transform.Find("Quests/List").GetComponentsInChildren<QuestItem>());
            var info = view.transform.Find("Quests/Info");
            Assert.Single(info.GetComponentsInChildren<QuestConditionUI>());
            // Experience, coins and the ropes.
            Assert.Equal(3, info.GetComponentsInChildren<QuestRewardItem>().Length);
            Assert.True(quests.GetQuestState(Quests.IsSeen, "home_island_start_quest"));
            // The collect button stays hidden while the quest is still incomplete.
            Assert.False(view.transform.Find("_collectRewardButton").gameObject.activeSelf);
            // Two finished palm tree interactions complete the start quest. The window is then
            // closed and reopened so that it is drawn in its completed state.
            game.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("tree_palm");
            game.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("tree_palm");
            Click(view, "_exitButton");
            Click(hud, "Quest");
            Assert.True(quests.GetQuestState(Quests.IsCompleted, "home_island_start_quest"));
            // The balances are read right before collecting, so the asserts below isolate the
            // reward: 20 coins, 50 experience and two ropes.
            var money = game.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
            var xp = game.SharedLogic.Get<ExperienceModule>().GetXP();
            Click(view, "_collectRewardButton");
            Click(view, "_exitButton");

            Assert.Equal(money + 20, game.SharedLogic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(xp + 50, game.SharedLogic.Get<ExperienceModule>().GetXP());
            Assert.Equal(2, game.SharedLogic.Get<PlayerInventoryModule>().Count("res_rope"));
            // Passing true to GetComponentInChildren also finds the notification while it is still
            // inactive.
            var shown = UI.NotificationsManager.Instance.transform.Find("Controllers/QuestCompleted/Root").GetComponentInChildren<QuestNotification>(true);
            var name = GameLocalization.Localize(quests.GetQuestByID("home_island_start_quest").QuestKeyName);
            // The notification can appear some frames later, so the test waits up to 150 frames
            // for its name text to match the localized quest name. On a timeout the recorded
            // exceptions become the failure message.
            Assert.True(Engine.RunUntil(() => shown.transform.Find("_questName").GetComponent<Text>().text == name, 150), string.Join("\n----\n", Exceptions));
            // Completing the start quest makes the axe crafting quest the next one taken.
            Assert.True(quests.GetQuestState(Quests.IsTaken, "quest_craft_axe"));
            Assert.True(Exceptions.Count == 0, string.Join("\n----\n", Exceptions));
            // Restart reloads the game from its save, so the taken reward and the new quest can
            // only pass here if both were persisted.
            quests = Play.Restart().SharedLogic.Get<QuestModule>();
            Assert.True(quests.GetQuestState(Quests.IsRewardTaken, "home_island_start_quest"));
            Assert.True(quests.GetQuestState(Quests.IsTaken, "quest_craft_axe"));
        }

        [Fact]
        public void ADailyRewardIsTakenOnceAndTheNextWaitsForItsDay()
        {
            var game = Play.Start();
            Play.Island("HomeLocation");
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            Click(hud, "Quest");
            var view = SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>();
            // The toggle switches the quest window to its daily rewards page.
            Click(view, "_dailyToggleButton");
            var days = view.transform.Find("Daily/Days");
            // The page has one day cell for each day of the current UTC month, for example 30
            // children in April.
            Assert.True(System.DateTime.DaysInMonth(System.DateTime.UtcNow.Year, System.DateTime.UtcNow.Month) == days.childCount, string.Join("\n----\n", Exceptions));
            // Kept as a GameObject so that activeSelf can be read again after each click.
            var claim = view.transform.Find("Daily/_claimRewardButton").gameObject;
            var money = game.SharedLogic.Get<MoneyModule>();
            var coins = money.GetMoneyAmount();

            // Picking the first day shows the claim button. Claiming hides it again and pays 20
            // coins.
            Click(days.GetChild(0), "_getRewardButton");
            Assert.True(claim.activeSelf);
            Click(view.transform, "Daily/_claimRewardButton");
            Assert.False(claim.activeSelf);
            Assert.Equal(coins + 20, money.GetMoneyAmount());
            // The second day is not yet due, so picking it leaves the claim button hidden and
            // writes a status message instead.
            Click(days.GetChild(1), "_getRewardButton");
            Assert.False(claim.activeSelf);
            Assert.NotEqual("", view.transform.Find("Daily/_resultStatusText").GetComponent<Text>().text);
            Assert.True(Exceptions.Count == 0, string.Join("\n----\n", Exceptions));

            // After a restart the module still holds reward 1 as taken and refuses it a second
            // time. It also refuses reward 2 early and reports a positive wait until the next
            // reward.
            var daily = Play.Restart().SharedLogic.Get<DailyRewardsModule>();
            Assert.True(daily.IsRewardGetted(1));
            Assert.False(daily.CanGetReward(1));
            Assert.False(daily.GetReward(2));
            Assert.True(daily.TimeToNextReward() > 0);
        }

        // The tutorial is an object of the HomeLocation scene (the engine's part) with its named places; the player
        // starts by the start chest (the raft's copper box).
        private static Tutorial.TutorialManager EnterHomeWithTutorial()
        {
            // Play.SceneContents registers the scene's builder. The builder is then wrapped, so
            // every later load of HomeLocation also moves the spawn point and creates the tutorial
            // manager.
            Play.SceneContents("HomeLocation");
            var scene = Engine.SceneContents["HomeLocation"];
            Engine.SceneContents["HomeLocation"] = () =>
            {
                // The original builder runs first, so the PlayerSpawn tag and the scene objects
                // already exist when they are adjusted.
                scene();
                GameObject.FindWithTag("PlayerSpawn").transform.position = new Vector3(196, 12.5f, 104);
                var places = Object.Instantiate(Resources.Load<GameObject>("TutorialManager")).GetComponent<Tutorial.TutorialManager>().GetTargetManager();
                // Each entry has the form "name x z". Every place sits at height 12.5, the same
                // ground height that the tutorial test holds the player to.
                foreach (var place in "StartChest 199.66 107.98,EnemySpawnPlace 192 100,BuildingPlace_0 190 108,BuildingPlace_1 191 108,BuildingPlace_2 190 109,BuildingPlace_3 189 108,BuildingPlace_4 190 107,BuildingPlace_Chest 190 110".Split(','))
                {
                    var at = place.Split(' ');
                    places.AddUnit(at[0], new GameObject(at[0]) { transform = { position = new Vector3(float.Parse(at[1]), 12.5f, float.Parse(at[2])) } });
                }
            };
            Core.SceneLoader.Load("HomeLocation");
            // Waits up to 3000 frames for the scene to be active and the player to be spawned. The
            // three extra frames let the new objects start.
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeLocation" && GameObject.FindWithTag("Player") != null, 3000));
            Engine.RunUntil(() => false, 3);
            // FindObjectOfType returns null when no active manager is left. The last assert of the
            // tutorial test relies on this after the tutorial is completed.
            return Object.FindObjectOfType<Tutorial.TutorialManager>();
        }

        [Fact]
        public void TheTutorialRunsItsStepsOnThePlayersActionsToCompletedResumesFromItsSaveAndIsNotEnteredAgain()
        {
            // The module belongs to this game's shared logic. It is fetched again after each
            // restart because Restart builds new logic.
            var steps = Play.Start().SharedLogic.Get<TutorialModule>();
            EnterHomeWithTutorial();
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            // At the first step the inventory is not interactable and the joystick is hidden.
            Assert.Equal(TutorialStep.EyeСontrol, steps.GetStep());
            Assert.False(hud.transform.Find("Inventory").GetComponent<CanvasGroup>().interactable);
            Assert.False(hud.Joystick.activeSelf);
            // EyeControl: the player looks around (the touchpad); the next step is saved.
            Assert.True(Engine.RunUntil(() =>
            {
                // Drags 20 units sideways each frame, for at most 60 frames, until the step
                // advances.
                hud.Touchpad.GetComponent<CustomTouchPad>().OnDrag(new PointerEventData(null) { delta = new Vector2(20, 0) });
                return steps.GetStep() == TutorialStep.MoveControl;
            }, 60));
            Assert.True(hud.Joystick.activeSelf);
            // Restarting partway through checks that the saved step, MoveControl, is resumed
            // rather than EyeControl.
            steps = Play.Restart().SharedLogic.Get<TutorialModule>();
            var tutorial = EnterHomeWithTutorial();
            Assert.Equal(TutorialStep.MoveControl, steps.GetStep());
            hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            var player = GameObject.FindWithTag("Player");
            // Frames until the step is reached; the ground holds the player at its height (no physics here).
            System.Func<TutorialStep, bool> reached = step => Engine.RunUntil(() =>
            {
                player.transform.position = new Vector3(player.transform.position.x, 12.5f, player.transform.position.z);
                return steps.GetStep() == step;
            }, 600);
            // reach fails with the current step and the recorded exceptions as its message.
            System.Action<TutorialStep> reach = step => Assert.True(reached(step), steps.GetStep() + " " + string.Join("\n----\n", Exceptions));

            // MoveControl, MoveControlToChest: the joystick walks the player, turned to the chest, up to it (a new joystick
            // type takes a new press).
            var stick = hud.GetComponentInChildren<CustomJoyStick>();
            Push(stick);
            reach(TutorialStep.MoveControlToChest);
            // The chest step's dialog replaces the open one a frame later and holds the player until it is closed.
            Engine.RunUntil(() => false, 2);
            // IsLockMove is read while the chest dialog is open, before its close button is
            // pressed.
            Assert.True(Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove);
            SimpleUI.Dialog.Instance.GetCloseButton().onClick.Invoke();
            Push(stick);
            reach(TutorialStep.OpenContainer);
            // Clearing the touches lets go of the joystick so the player stops by the chest.
            Input.Touches.Clear();
            // OpenContainer, GetItemsFromContainer: the chest opened (what Interact on it runs), emptied with Take All.
            System.Array.Find(Object.FindObjectsOfType<BoxInteraction>(), b => b.name.StartsWith("furniture_box_copper")).Run(player);
            reach(TutorialStep.GetItemsFromContainer);
            var inventory = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
            Click(inventory, "_otherInventory/_takeAllButton");
            reach(TutorialStep.ItemsEquiping);
            // ItemsEquiping, CloseInventory: the chest's armour and pistol worn (a double tap on each), the inventory closed.
            var e = new PointerEventData(null);
            foreach (var id in new[] { "armor_hat_copper", "armor_shirt_copper", "armor_pants_copper", "armor_boots_copper", "firearm_handmade_pistol_iron" })
            {
                // First throws if an item is missing, so every one of the five must have come from
                // the chest. Two pointer downs followed by one pointer up make the double tap.
                var cell = inventory.GetComponentsInChildren<InventoryElement>().First(c => !c.IsEmpty && c.Item.Id == id);
                cell.GetTouchHandler().OnPointerDown(e);
                cell.GetTouchHandler().OnPointerDown(e);
                cell.GetTouchHandler().OnPointerUp(e);
            }
            reach(TutorialStep.CloseInventory);
            Click(inventory, "_closeButton");

            // OpenCraftFor…, Craft…, CloseCraftAfter…: the Craft button, the recipe and its craft button, the close button.
            System.Action<string, TutorialStep> make = (item, open) =>
            {
                reach(open);
                Click(hud, "Craft");
                reach(open + 1);
                var craft = SimpleUI.SimpleUI.Instance.Get<CraftView>();
                // Turning on the recipe element's private toggle selects that recipe, so the
                // recipe view's craft button crafts it.
                Field<Toggle>(craft.GetRectOf(item).GetComponent<CraftElement>(), "_toggle").isOn = true;
                Click(Field<Component>(craft, "_recipeView"), "_craftButton");
                // Crafting takes time, so WaitForCraft lets it finish before the close step is
                // awaited.
                Play.WaitForCraft();
                reach(open + 2);
                Click(craft, "_closeButton");
            };
            make("tool_axe_stone", TutorialStep.OpenCraftForAxe);
            reach(TutorialStep.Chop);
            // Chop: Interact held on the nearest tree (what the detector runs) takes up the axe (its change animation's
            // event); each swing's event extracts from the tree the cast hits, until it falls.
            var tree = Object.FindObjectsOfType<ChopInteraction>().OrderBy(t => Vector3.Distance(t.transform.position, player.transform.position)).First();
            // Interact stays pressed until the tree falls and is released after the loop.
            CustomButton.AllButtons["Interact"].OnPointerDown(null);
            tree.Run(player);
            Engine.RunUntil(() => false, 5);
            Event(player.GetComponent<FPWeaponChanger>(), "ChangeWeapon");
            var axe = player.GetComponentInChildren<Core.Weapons.MeleeWeapon>();
            // Writing the first entry of the axe's private hit buffer makes every Extract event
            // below land on this tree without a physics cast.
            Field<RaycastHit[]>(axe, "_hits")[0] = new RaycastHit { collider = tree.GetComponent<Collider>() };
            // Each pass waits up to 600 frames for War. If War is not reached, one more swing
            // event is fired with argument 1.
            while (!reached(TutorialStep.War))
                Event(axe, "Extract", 1);
            CustomButton.AllButtons["Interact"].OnPointerUp(null);
            // War: the pistol back in hand, the player turns until the pirate is in his sights; each shot's event hits it.
            Event(player.GetComponent<FPWeaponChanger>(), "ChangeWeapon");
            // One frame lets the pistol become the child weapon found next.
            Engine.Frame();
            var gun = player.GetComponentInChildren<Core.Weapons.RangedWeapon>();
            var pirate = Object.FindObjectOfType<Tutorial.TutorIslandMob>();
            Assert.True(Engine.RunUntil(() =>
            {
                hud.Touchpad.GetComponent<CustomTouchPad>().OnDrag(new PointerEventData(null) { delta = new Vector2(20, 0) });
                // _closestTarget is the gun's private aim target. The player turns 20 units per
                // frame, for at most 300 frames, until it equals the pirate's aim point.
                return reached(TutorialStep.War) && Field<Transform>(gun, "_closestTarget") == pirate.GetRangedAimPoint();
            }, 300));
            // Hit events at the gun's damage repeat until the pirate's health is zero or below.
            while (pirate.Health > 0)
                Event(gun, "Hit", pirate.GetRangedAimPoint(), gun.OverridedDamage, gun.gameObject);
            // OpenPirateContainer, GetPirateLoot: the pirate's body opened and emptied.
            reach(TutorialStep.OpenPirateContainer);
            pirate.GetComponent<BoxInteraction>().Run(player);
            reach(TutorialStep.GetPirateLoot);
            Click(inventory, "_otherInventory/_takeAllButton");
            reach(TutorialStep.Build);

            // Build: the player walks to the building place (it holds him), opens the building panel (its button), takes
            // the highlighted foundation and places four (the casts give what the foundation beside gives).
            Push(stick);
            // The walk ends when the building place locks movement, or as soon as the step has
            // already moved past Build.
            Assert.True(Engine.RunUntil(() => !reached(TutorialStep.Build) || Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove, 600));
            Input.Touches.Clear();
            var panel = hud.transform.Find("Building/Panel").gameObject;
            Click(hud, "Build");
            // Child 1 of the build list is the foundation, the entry the tutorial highlights.
            panel.transform.Find("BuildsView/Viewport/Builds").GetChild(1).GetComponent<Toggle>().isOn = true;
            var saver = Object.FindObjectOfType<BuildSaver>();
            // An already placed level 1 unit directly under the saver serves as the neighbour for
            // each new foundation.
            var found = saver.GetComponentsInChildren<BuildUnit>().First(u => u.transform.parent == saver.transform && u.GetLevel() == 1);
            for (var i = 0; i < 4; i++)
            {
                Engine.RunUntil(() => false, 2);
                // The unit still at level 0 is the preview. PlaceBeside sets it next to the found
                // unit, and the following frames let the placement register.
                var preview = Object.FindObjectsOfType<BuildUnit>().First(u => u.GetLevel() == 0);
                Play.PlaceBeside(preview, found);
                Engine.RunUntil(() => false, 3);
            }
            Click(panel.transform, "Close");
            make("furniture_box_wood", TutorialStep.OpenCraftForBox);
            // BuildChest: the building panel, the chest, its place (a free anchor, as the casts find), the panel closed
            // (its close button).
            reach(TutorialStep.BuildChest);
            Click(hud, "Build");
            panel.GetComponentsInChildren<FurnUnitUI>().First(w => w.GetID() == "furniture_box_wood").GetToggle().isOn = true;
            var chest = Object.FindObjectsOfType<FurnUnit>().First(f => f.enabled);
            for (var i = 0; i < 4; i++)
            {
                // Setting _correct marks the chest's placement as valid in each of four frames.
                // The Build button is released only in the first frame, which places the chest.
                Set(chest, "_correct", true);
                if (i == 0)
                    CustomButton.AllButtons["Build"].Release();
                Engine.Frame();
            }
            Click(panel.transform, "Close");
            // AutoHarvest: the mentor's two notes closed; the auto harvest button's tap (its release is the player's say)
            // brings the closing note, whose close completes the tutorial.
            reach(TutorialStep.AutoHarvest);
            // The loop closes three dialogs: the mentor's two notes, and on the third pass the
            // closing note that the auto harvest tap brings up.
            for (var i = 0; i < 3; i++)
            {
                if (i == 2)
                {
                    CustomButton.AllButtons["AutoHarvest"].OnPointerDown(null);
                    CustomButton.AllButtons["AutoHarvest"].OnPointerUp(null);
                    Engine.RunUntil(() => false, 3);
                }
                SimpleUI.Dialog.Instance.GetCloseButton().onClick.Invoke();
                Engine.Frame();
            }
            reach(TutorialStep.Completed);
            Engine.Frame();
            // Unity's == treats a destroyed object as null, so this checks that the tutorial
            // manager removed itself.
            Assert.True(tutorial == null);
            // Finishing the tutorial takes the start quest and makes the Quest button
            // interactable.
            Assert.True(UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestState(Quests.IsTaken, "home_island_start_quest"));
            Assert.True(hud.transform.Find("Quest").GetComponent<CanvasGroup>().interactable);
            Assert.True(Exceptions.Count == 0, string.Join("\n----\n", Exceptions));
            // After a restart the completed flag holds, and entering the island again yields no
            // tutorial manager.
            Assert.True(Play.Restart().SharedLogic.Get<TutorialModule>().IsTutorialCompleted());
            Assert.Null(EnterHomeWithTutorial());
        }

        [Fact]
        public void AQuestWaitsForItsRequirementsCountsFromItsStartAndPaysOnce()
        {
            // Runs on bare shared logic, with no engine or scene involved.
            var logic = ConcreteSLCreater.CreateNewSharedLogic();
            var quests = logic.Get<QuestModule>();
            var stats = logic.Get<StatisticModule>();
            var money = logic.Get<MoneyModule>();
            // These statistics are stored before any later quest is active: 3 wood and one smelter
            // repair.
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 3);
            stats.StoreStatitic(ActionType.PrebuildRecovery, "furniture_smelter", 1);
            var active = quests.GetActiveQuests().ConvertAll(q => q.QuestId);
            // At first only the start quest is active.
            Assert.Equal(new[] { "home_island_start_quest" }, active);

            var start = quests.GetQuestByID("home_island_start_quest");
            // Four more wood is not yet enough, and collecting early pays nothing.
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 4);
            Assert.False(quests.CheckQuestCompleted(start));
            var coins = money.GetMoneyAmount();
            quests.CollectReward(start.QuestId);
            Assert.Equal(coins, money.GetMoneyAmount());
            // One more wood completes the quest, and only then does collecting pay 20 coins.
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 1);
            Assert.True(quests.CheckQuestCompleted(start));
            quests.CollectReward(start.QuestId);
            Assert.Equal(coins + 20, money.GetMoneyAmount());

            // Adding 50 experience, the start quest's reward, makes the next two quests active,
            // and neither of them is tracked.
            logic.Get<ExperienceModule>().AddExp(50);
            active = quests.GetActiveQuests().ConvertAll(q => q.QuestId);
            Assert.Equal(new[] { "quest_craft_axe", "quest_repair_smelter" }, active);
            Assert.Null(quests.GetTrackedQuest());
            // The smelter repair stored before this quest was active already counts, so the quest
            // reads as completed.
            Assert.True(quests.CheckQuestCompleted(quests.GetQuestByID("quest_repair_smelter")));
        }
    }
}
