using System.Collections.Generic;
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

        // The tutorial is an object of the HomeLocation scene (the engine's part); its StartChest is a place in that scene.
        private static Tutorial.TutorialManager EnterHomeWithTutorial()
        {
            Play.Island("HomeLocation");
            var tutorial = Object.Instantiate(Resources.Load<GameObject>("TutorialManager")).GetComponent<Tutorial.TutorialManager>();
            tutorial.GetTargetManager().AddUnit("StartChest", new GameObject("StartChest"));
            Engine.RunUntil(() => false, 3);
            return tutorial;
        }

        [Fact]
        public void TheTutorialStartsOnHomeLocationAndALookAroundEndsItsFirstStep()
        {
            var game = Play.Start();
            var tutorial = EnterHomeWithTutorial();
            var steps = game.SharedLogic.Get<TutorialModule>();
            var hud = SimpleUI.SimpleUI.Instance.Get<HUDView>();
            Assert.Equal(TutorialStep.EyeСontrol, steps.GetStep());
            Assert.False(hud.transform.Find("Inventory").GetComponent<CanvasGroup>().interactable);
            Assert.False(hud.Joystick.activeSelf);

            var pad = hud.Touchpad.GetComponent<CustomInput.CustomTouchPad>();
            Assert.True(Engine.RunUntil(() =>
            {
                pad.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(20, 0) });
                return steps.GetStep() == TutorialStep.MoveControl;
            }, 60));
            Assert.True(hud.Joystick.activeSelf);
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            Assert.Equal(TutorialStep.MoveControl, Play.Restart().SharedLogic.Get<TutorialModule>().GetStep());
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
