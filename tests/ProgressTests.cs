using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Quests = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

namespace Game.Tests
{
    public class ProgressTests : System.IDisposable
    {
        // Exceptions logged while a test runs.
        private readonly List<string> _errors = new List<string>();

        public ProgressTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
                _errors.Add(condition + "\n" + stackTrace);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        // An animation event: the engine calls the method it names.
        private static void Event(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(target, args);
        }

        private static void Click(Component view, string path)
        {
            view.transform.Find(path).GetComponent<Button>().onClick.Invoke();
            Engine.RunUntil(() => false, 5);
        }

        [Fact]
        public void AQuestIsTakenProgressesFromHarvestAndPaysItsReward()
        {
            var game = Play.Start();
            Play.Island("HomeLocation");
            var quests = game.SharedLogic.Get<QuestModule>();
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            Engine.RunUntil(() => false, 100);
            Assert.True(quests.GetQuestState(Quests.IsTracked, "home_island_start_quest"));
            Assert.True(hud.transform.Find("QuestPanel/Conditions").childCount > 0);

            Click(hud, "Quest");
            var view = SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>();
            Assert.True(view.gameObject.activeSelf);
            Assert.True(quests.GetQuestState(Quests.IsSeen, "home_island_start_quest"));
            Assert.False(view.transform.Find("_collectRewardButton").gameObject.activeSelf);
            game.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("tree_palm");
            game.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("tree_palm");
            Click(view, "_exitButton");
            Click(hud, "Quest");
            Assert.True(quests.GetQuestState(Quests.IsCompleted, "home_island_start_quest"));
            var money = game.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
            var xp = game.SharedLogic.Get<ExperienceModule>().GetXP();
            Click(view, "_collectRewardButton");
            Click(view, "_exitButton");

            Assert.Equal(money + 20, game.SharedLogic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(xp + 50, game.SharedLogic.Get<ExperienceModule>().GetXP());
            Assert.Equal(2, game.SharedLogic.Get<PlayerInventoryModule>().Count("res_rope"));
            var shown = UI.NotificationsManager.Instance.transform.Find("Controllers/QuestCompleted/Root").GetComponentInChildren<QuestNotification>(true);
            var name = GameLocalization.Localize(quests.GetQuestByID("home_island_start_quest").QuestKeyName);
            Assert.True(Engine.RunUntil(() => shown.transform.Find("_questName").GetComponent<Text>().text == name, 150), string.Join("\n----\n", _errors));
            Assert.True(quests.GetQuestState(Quests.IsTaken, "quest_craft_axe"));
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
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
            Click(view, "_dailyToggleButton");
            var days = view.transform.Find("Daily/Days");
            Assert.True(System.DateTime.DaysInMonth(System.DateTime.UtcNow.Year, System.DateTime.UtcNow.Month) == days.childCount, string.Join("\n----\n", _errors));
            var claim = view.transform.Find("Daily/_claimRewardButton").gameObject;
            var money = game.SharedLogic.Get<MoneyModule>();
            var coins = money.GetMoneyAmount();

            Click(days.GetChild(0), "_getRewardButton");
            Assert.True(claim.activeSelf);
            Click(view.transform, "Daily/_claimRewardButton");
            Assert.False(claim.activeSelf);
            Assert.Equal(coins + 20, money.GetMoneyAmount());
            Click(days.GetChild(1), "_getRewardButton");
            Assert.False(claim.activeSelf);
            Assert.NotEqual("", view.transform.Find("Daily/_resultStatusText").GetComponent<Text>().text);
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));

            var daily = Play.Restart().SharedLogic.Get<DailyRewardsModule>();
            Assert.True(daily.IsRewardGetted(1));
            Assert.False(daily.CanGetReward(1));
            Assert.False(daily.GetReward(2));
            Assert.True(daily.TimeToNextReward() > 0);
        }

        // The tutorial is an object of the HomeLocation scene (the engine's part), with its named places;
        // the player starts by the start chest (the raft's copper box).
        private static Tutorial.TutorialManager EnterHomeWithTutorial()
        {
            Play.SceneContents("HomeLocation");
            var scene = Engine.SceneContents["HomeLocation"];
            Engine.SceneContents["HomeLocation"] = () =>
            {
                scene();
                GameObject.FindWithTag("PlayerSpawn").transform.position = new Vector3(196, 12.5f, 104);
                var manager = Object.Instantiate(Resources.Load<GameObject>("TutorialManager")).GetComponent<Tutorial.TutorialManager>();
                foreach (var place in new[] { "StartChest:199.66,12.56,107.98", "EnemySpawnPlace:192,12.5,100", "BuildingPlace_0:190,12.5,108",
                    "BuildingPlace_1:191,12.5,108", "BuildingPlace_2:190,12.5,109", "BuildingPlace_3:189,12.5,108", "BuildingPlace_4:190,12.5,107", "BuildingPlace_Chest:190,12.5,110" })
                {
                    var at = System.Array.ConvertAll(place.Split(':')[1].Split(','), float.Parse);
                    manager.GetTargetManager().AddUnit(place.Split(':')[0], new GameObject(place.Split(':')[0]) { transform = { position = new Vector3(at[0], at[1], at[2]) } });
                }
            };
            Core.SceneLoader.Load("HomeLocation");
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeLocation" && GameObject.FindWithTag("Player") != null, 3000));
            Engine.RunUntil(() => false, 3);
            var tutorial = Object.FindObjectOfType<Tutorial.TutorialManager>();
            // The scene's references into the HUD's building panel.
            var panel = SimpleUI.SimpleUI.Instance.Get<HUDView>().transform.Find("Building/Panel");
            if (tutorial != null)
            {
                tutorial.BuildingScrollViewRect = (RectTransform)panel.Find("BuildsView");
                tutorial.FurnScrollViewRect = (RectTransform)panel.Find("FurnsView");
                tutorial.FurnRect = (RectTransform)panel.Find("FurnsTab");
            }
            return tutorial;
        }

        [Fact]
        public void TheTutorialRunsItsStepsOnThePlayersActionsToCompletedAndResumesFromItsSave()
        {
            var game = Play.Start();
            var tutorial = EnterHomeWithTutorial();
            var steps = game.SharedLogic.Get<TutorialModule>();
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            var player = GameObject.FindWithTag("Player");
            // The ground holds the player at its height (no physics here).
            System.Func<TutorialStep, bool> reached = step => Engine.RunUntil(() =>
            {
                player.transform.position = new Vector3(player.transform.position.x, 12.5f, player.transform.position.z);
                return steps.GetStep() == step;
            }, 600);
            Assert.Equal(TutorialStep.EyeСontrol, steps.GetStep());
            Assert.False(hud.transform.Find("Inventory").GetComponent<CanvasGroup>().interactable);
            Assert.False(hud.Joystick.activeSelf);

            // EyeControl: the player looks around.
            var pad = hud.Touchpad.GetComponent<CustomInput.CustomTouchPad>();
            Assert.True(Engine.RunUntil(() =>
            {
                pad.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(20, 0) });
                return steps.GetStep() == TutorialStep.MoveControl;
            }, 60));
            Assert.True(hud.Joystick.activeSelf);
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            Assert.Equal(TutorialStep.MoveControl, Play.Restart().SharedLogic.Get<TutorialModule>().GetStep());
            tutorial = EnterHomeWithTutorial();
            pad = SimpleUI.SimpleUI.Instance.Get<HUDView>().Touchpad.GetComponent<CustomInput.CustomTouchPad>();
            game = ConcreteSharedLogic.src.UnitySharedLogic.Instance;
            steps = game.SharedLogic.Get<TutorialModule>();
            hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            player = GameObject.FindWithTag("Player");
            Assert.Equal(TutorialStep.MoveControl, steps.GetStep());

            // MoveControl, MoveControlToChest: the joystick held forward walks the player (turned to the chest) up to it.
            // (A new joystick type takes a new press.)
            var stick = hud.GetComponentInChildren<CustomInput.CustomJoyStick>();
            Input.Touches.Add(new Touch());
            foreach (var step in new[] { TutorialStep.MoveControlToChest, TutorialStep.OpenContainer })
            {
                stick.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 100) });
                stick.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 180) });
                Assert.True(reached(step), steps.GetStep() + " " + player.transform.position + string.Join("\n----\n", _errors));
            }
            Input.Touches.Clear();
            stick.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));

            // OpenContainer, GetItemsFromContainer: the chest is opened (what Interact on it runs) and emptied with Take All.
            var chest = System.Array.Find(Object.FindObjectsOfType<Core.Interactions.Concrete.BoxInteraction>(), b => b.name.StartsWith("furniture_box_copper"));
            chest.Run(player);
            Assert.True(reached(TutorialStep.GetItemsFromContainer), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            var inventory = SimpleUI.SimpleUI.Instance.Get<SimpleUI.Inventory.InventoryView>();
            Click(inventory, "_otherInventory/_takeAllButton");
            Assert.True(reached(TutorialStep.ItemsEquiping), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // ItemsEquiping, CloseInventory: the armour and the pistol from the chest are worn (a double tap on each), the inventory closed.
            var e = new UnityEngine.EventSystems.PointerEventData(null);
            foreach (var id in new[] { "armor_hat_copper", "armor_shirt_copper", "armor_pants_copper", "armor_boots_copper", "firearm_handmade_pistol_iron" })
            {
                var cell = inventory.GetComponentsInChildren<SimpleUI.Inventory.InventoryElement>().First(c => !c.IsEmpty && c.Item.Id == id);
                cell.GetTouchHandler().OnPointerDown(e);
                cell.GetTouchHandler().OnPointerDown(e);
                cell.GetTouchHandler().OnPointerUp(e);
            }
            Assert.True(reached(TutorialStep.CloseInventory), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Click(inventory, "_closeButton");
            Assert.True(reached(TutorialStep.OpenCraftForAxe), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // OpenCraftForAxe, CraftAxe, CloseCraftAfterAxe: the Craft button, the axe's recipe and its craft button, the close button.
            Click(hud, "Craft");
            Assert.True(reached(TutorialStep.CraftAxe), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            var craft = SimpleUI.SimpleUI.Instance.Get<SimpleUI.Craft.CraftView>();
            Field<Toggle>(craft.GetRectOf("tool_axe_stone").GetComponent<SimpleUI.Craft.CraftElement>(), "_toggle").isOn = true;
            Click(Field<Component>(craft, "_recipeView"), "_craftButton");
            Assert.True(reached(TutorialStep.CloseCraftAfterAxe), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Click(craft, "_closeButton");
            Assert.True(reached(TutorialStep.Chop), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // Chop: Interact held on the nearest tree (what the detector runs on it) takes up the axe; each swing's
            // animation event extracts from the tree the cast hits, until it falls.
            var tree = Object.FindObjectsOfType<Core.Interactions.Concrete.ChopInteraction>().OrderBy(t => Vector3.Distance(t.transform.position, player.transform.position)).First();
            CustomInput.CustomButton.AllButtons1["Interact"].OnPointerDown(null);
            tree.Run(player);
            Engine.RunUntil(() => false, 5);
            Event(player.GetComponent<FPWeaponChanger>(), "ChangeWeapon");
            Engine.RunUntil(() => false, 5);
            var axe = player.GetComponentInChildren<Core.Weapons.MeleeWeapon>();
            Field<RaycastHit[]>(axe, "_hits")[0] = new RaycastHit { collider = tree.GetComponent<Collider>() };
            while (tree != null && steps.GetStep() == TutorialStep.Chop)
            {
                Event(axe, "Extract", 1);
                reached(TutorialStep.War);
            }
            CustomInput.CustomButton.AllButtons1["Interact"].OnPointerUp(null);
            Assert.True(reached(TutorialStep.War), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));

            // War: the pistol is back in hand (its change animation's event); each shot's event hits the tutorial pirate.
            Event(player.GetComponent<FPWeaponChanger>(), "ChangeWeapon");
            Engine.RunUntil(() => false, 5);
            var gun = player.GetComponentInChildren<Core.Weapons.RangedWeapon>();
            var pirate = Object.FindObjectOfType<Tutorial.TutorIslandMob>();
            // The player turns until the pirate is in his sights.
            Assert.True(Engine.RunUntil(() =>
            {
                pad.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(20, 0) });
                return !reached(TutorialStep.War) || Field<Transform>(gun, "_closestTarget") == pirate.GetRangedAimPoint();
            }, 300));
            while (pirate.Health > 0)
                Event(gun, "Hit", pirate.GetRangedAimPoint(), gun.OverridedDamage, gun.gameObject);
            Assert.True(reached(TutorialStep.OpenPirateContainer), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // OpenPirateContainer, GetPirateLoot: the pirate's body is opened and emptied.
            pirate.GetComponent<Core.Interactions.Concrete.BoxInteraction>().Run(player);
            Assert.True(reached(TutorialStep.GetPirateLoot), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Click(inventory, "_otherInventory/_takeAllButton");
            Assert.True(reached(TutorialStep.Build), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // Build: the player walks to the building place (it holds him there), opens the building panel (its button),
            // takes the highlighted foundation and places four of them (the physics casts give what a foundation beside gives).
            Input.Touches.Add(new Touch());
            stick.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 100) });
            stick.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 180) });
            Assert.True(Engine.RunUntil(() => !reached(TutorialStep.Build) || Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove, 600), player.transform.position.ToString());
            Input.Touches.Clear();
            stick.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
            var panel = hud.transform.Find("Building/Panel").gameObject;
            panel.SetActive(true);
            Engine.RunUntil(() => false, 3);
            panel.transform.Find("BuildsView/Viewport/Builds").GetChild(1).GetComponent<Toggle>().isOn = true;
            var saver = Object.FindObjectOfType<Core.Building.BuildSaver>();
            var found = saver.GetComponentsInChildren<Core.Building.BuildUnit>().First(u => u.transform.parent == saver.transform && u.GetLevel() == 1);
            for (var i = 0; i < 4; i++)
            {
                Engine.RunUntil(() => false, 2);
                var preview = Object.FindObjectsOfType<Core.Building.BuildUnit>().First(u => u.GetLevel() == 0);
                System.Action support = () =>
                {
                    preview.SetStability(found.GetStability() * 0.5f);
                    preview.GetStabilityUnit().GetType().GetField("_parentTrans", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(preview.GetStabilityUnit(), found.transform);
                };
                support();
                CustomInput.CustomButton.AllButtons1["Build"].Release();
                Engine.Frame();
                support();
                Engine.RunUntil(() => false, 3);
            }
            Assert.Equal(4, steps.GetTutorialStepCounter(TutorialStep.Build));
            panel.SetActive(false);
            Assert.True(reached(TutorialStep.OpenCraftForBox), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // OpenCraftForBox, CraftBox, CloseCraftAfterBox: as for the axe, with the wooden chest.
            Click(hud, "Craft");
            Assert.True(reached(TutorialStep.CraftBox), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Field<Toggle>(craft.GetRectOf("furniture_box_wood").GetComponent<SimpleUI.Craft.CraftElement>(), "_toggle").isOn = true;
            Click(Field<Component>(craft, "_recipeView"), "_craftButton");
            Assert.True(reached(TutorialStep.CloseCraftAfterBox), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Click(craft, "_closeButton");
            Assert.True(reached(TutorialStep.BuildChest), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // BuildChest: the building panel, the chest, its place (a free anchor, as the casts would find), the panel closed.
            panel.SetActive(true);
            Engine.RunUntil(() => false, 3);
            panel.GetComponentsInChildren<FurnUnitUI>().First(w => w.GetID() == "furniture_box_wood").GetToggle().isOn = true;
            var chestPreview = Object.FindObjectsOfType<Core.Building.FurnUnit>().First(f => f.enabled);
            foreach (var frames in new[] { 1, 3 })
            {
                chestPreview.GetType().GetField("_correct", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(chestPreview, true);
                if (frames == 1)
                    CustomInput.CustomButton.AllButtons1["Build"].Release();
                Engine.RunUntil(() => false, frames);
            }
            panel.SetActive(false);
            Assert.True(reached(TutorialStep.AutoHarvest), steps.GetStep() + " " + string.Join("\n----\n", _errors));

            // AutoHarvest: the mentor's two notes are closed; the auto harvest button's tap (the step takes its release as
            // the player's say) brings the closing note, whose close ends the tutorial.
            System.Action closeNote = () => { SimpleUI.Dialog.Instance.GetCloseButton().onClick.Invoke(); reached(TutorialStep.AutoHarvest); };
            closeNote();
            closeNote();
            CustomInput.CustomButton.AllButtons1["AutoHarvest"].OnPointerDown(null);
            CustomInput.CustomButton.AllButtons1["AutoHarvest"].OnPointerUp(null);
            Engine.RunUntil(() => false, 3);
            SimpleUI.Dialog.Instance.GetCloseButton().onClick.Invoke();
            Assert.True(reached(TutorialStep.Completed), steps.GetStep() + " " + string.Join("\n----\n", _errors));
            Engine.Frame();
            Assert.True(tutorial == null);
            Assert.True(game.SharedLogic.Get<QuestModule>().GetQuestState(Quests.IsTaken, "home_island_start_quest"));
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            Assert.True(Play.Restart().SharedLogic.Get<TutorialModule>().IsTutorialCompleted());
        }

        [Fact]
        public void ACompletedTutorialHandsOutTheFirstQuestAndIsNotEnteredAgain()
        {
            var game = Play.Start();
            var tutorial = EnterHomeWithTutorial();
            tutorial.ChangeStep(TutorialStep.Completed);
            Engine.Frame();
            Assert.True(tutorial == null);
            Assert.True(game.SharedLogic.Get<QuestModule>().GetQuestState(Quests.IsTaken, "home_island_start_quest"));
            Assert.True(SimpleUI.SimpleUI.Instance.Get<HUDView>().transform.Find("Quest").GetComponent<CanvasGroup>().interactable);

            Assert.True(Play.Restart().SharedLogic.Get<TutorialModule>().IsTutorialCompleted());
            tutorial = EnterHomeWithTutorial();
            Assert.True(tutorial == null);
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
        }

        [Fact]
        public void AQuestWaitsForItsRequirementsCountsFromItsStartAndPaysOnce()
        {
            var logic = ConcreteSLCreater.CreateNewSharedLogic();
            var quests = logic.Get<QuestModule>();
            var stats = logic.Get<StatisticModule>();
            var money = logic.Get<MoneyModule>();
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 3);
            stats.StoreStatitic(ActionType.PrebuildRecovery, "furniture_smelter", 1);
            var active = quests.GetActiveQuests().ConvertAll(q => q.QuestId);
            Assert.Equal(new[] { "home_island_start_quest" }, active);

            var start = quests.GetQuestByID("home_island_start_quest");
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 4);
            Assert.False(quests.CheckQuestCompleted(start));
            var coins = money.GetMoneyAmount();
            quests.CollectReward(start.QuestId);
            Assert.Equal(coins, money.GetMoneyAmount());
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 1);
            Assert.True(quests.CheckQuestCompleted(start));
            quests.CollectReward(start.QuestId);
            Assert.Equal(coins + 20, money.GetMoneyAmount());

            logic.Get<ExperienceModule>().AddExp(50);
            active = quests.GetActiveQuests().ConvertAll(q => q.QuestId);
            Assert.Equal(new[] { "quest_craft_axe", "quest_repair_smelter" }, active);
            Assert.Null(quests.GetTrackedQuest());
            Assert.True(quests.CheckQuestCompleted(quests.GetQuestByID("quest_repair_smelter")));
        }
    }
}
