using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using Core.Character;
using Core.Stats;
using SimpleUI.Inventory;
using TMPro;
using UnityEngine.UI;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PlayerIslandTests : IDisposable
    {
        // A new process starts with SceneLoader's static scene name empty; the tests share one process.
        public void Dispose()
        {
            typeof(Core.SceneLoader).GetField("_sceneToLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        private readonly ITestOutputHelper _out;
        public PlayerIslandTests(ITestOutputHelper o) { _out = o; }

        private List<string> Exceptions(Action action)
        {
            var errors = new List<string>();
            Application.LogCallback log = (c, s, t) => { if (t == LogType.Exception) errors.Add(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ": " + c + "\n" + s); };
            Application.logMessageReceived += log;
            try { action(); }
            finally { Application.logMessageReceived -= log; }
            foreach (var e in errors) _out.WriteLine(e);
            return errors;
        }

        [Fact]
        public void EveryIslandSceneTheDataNamesIsEnteredWithItsObjects()
        {
            var logic = Play.Start();
            foreach (var scene in Definitions.GetAll<Island>().Select(i => i.SceneName))
            {
                Assert.Empty(Exceptions(() => { Play.Island(scene); Engine.Frame(); }));
                var map = InslandsMapping.GetMap(scene);
                var state = logic.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo(scene);
                Assert.Equal(map.Objects.Keys.OrderBy(k => k), state.Objects.Keys.OrderBy(k => k));
            }
        }
    
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        private SharedLogic.Core.SharedLogicCore OnHomeIsland()
        {
            var logic = Play.Start().SharedLogic;
            logic.Get<TutorialModule>().SetStep(TutorialStep.Completed);
            Assert.Empty(Exceptions(() => Play.Island("HomeLocation")));
            return logic;
        }

        [Fact]
        public void J14_StatsFallArmorReducesDamageAndDeathLeavesTheInventoryInACorpse()
        {
            var logic = OnHomeIsland();
            var stats = logic.Get<PlayerStatsModule>();
            var player = GameObject.FindWithTag("Player");
            var starved = 0;
            player.GetComponent<SharedLogicPlayerStats>().OnStarved.AddListener(() => starved++);

            Assert.True(Engine.RunUntil(() => stats.GetHunger() < 100, 600));
            Assert.Equal(99, stats.GetHunger());
            Assert.Equal(99, stats.GetThirst());
            stats.AddHunger(-200);
            Assert.Equal(1, starved);
            Assert.True(Engine.RunUntil(() => stats.GetHealth() < 100, 600));
            Assert.Equal(99, stats.GetHealth());

            var pirate = new GameObject("Pirate") { tag = "Enemy" };
            var receiver = player.GetComponent<DamageReceiver>();
            receiver.Damage(30, pirate);
            Assert.Equal(69, stats.GetHealth());
            var inventory = logic.Get<PlayerInventoryModule>();
            inventory.Add("armor_shirt_copper", 1);
            logic.Get<EquipmentModule>().EquipArmor(0, inventory.GetIndexOf("armor_shirt_copper"), EquipType.shirt);
            receiver.Damage(30, pirate);
            Assert.Equal(44, stats.GetHealth());

            inventory.Add("res_wood", 5);
            receiver.Damage(100, pirate);
            Engine.Frame();
            var islands = logic.Get<IslandObjectsModule>();
            Assert.True(islands.GetDieInfo().NotFinished);
            Assert.Equal("HomeLocation", islands.GetDieInfo().IslandName);

            var popUp = SimpleUI.SimpleUI.Instance.GetOrCreate<DeadPopUp>();
            popUp.Show();
            Field<Button>(popUp, "_respawnButton").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeLocation" && GameObject.FindObjectOfType<DeadPlayer>() != null, 3000));
            var corpse = islands.GetDieInfo().InventoryId;
            Assert.Equal(5, logic.Get<StoragesModule>().Count(corpse, "res_wood"));
            Assert.Equal(1, logic.Get<StoragesModule>().Count(corpse, "armor_shirt_copper"));
            Assert.Equal(0, inventory.Count("res_wood"));
            Assert.Equal(100, stats.GetHealth());

            logic = Play.Restart().SharedLogic;
            Assert.Equal(corpse, logic.Get<IslandObjectsModule>().GetDieInfo().InventoryId);
            Assert.Equal(5, logic.Get<StoragesModule>().Count(corpse, "res_wood"));
        }

        [Fact]
        public void J15_ExperienceRaisesTheLevelGrantsASkillPointAndTheHudFollows()
        {
            var logic = OnHomeIsland();
            var points = logic.Get<SkillpointsModule>().GetPoints();
            var hud = SimpleUI.SimpleUI.Instance.Get<UI.PlayerControls.HUDView>();
            var indicator = hud.GetComponentInChildren<XPIndicator>();

            logic.Get<ExperienceModule>().AddXPByReason(120);
            Engine.Frame();

            Assert.Equal(2, logic.Get<ExperienceModule>().GetLvl());
            Assert.Equal(points + 1, logic.Get<SkillpointsModule>().GetPoints());
            Assert.Equal("Lvl. 2", Field<TextMeshProUGUI>(indicator, "_text").text);
            logic = Play.Restart().SharedLogic;
            Assert.Equal(120, logic.Get<ExperienceModule>().GetXP());
            Assert.Equal(points + 1, logic.Get<SkillpointsModule>().GetPoints());
        }

        [Fact]
        public void J16_TheNameTypedInTheFieldIsSavedAndShownByTheViews()
        {
            var logic = Play.Start().SharedLogic;
            var field = new GameObject("NameField", typeof(TMP_InputField), typeof(ChangeName));
            var label = new GameObject("NameLabel", typeof(TextMeshProUGUI), typeof(ChangeName));
            Engine.Frame();

            field.GetComponent<TMP_InputField>().text = "Robinson";

            Assert.Equal("Robinson", logic.Get<PlayerStatsModule>().GetName());
            Assert.Equal("Robinson", label.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Robinson", Play.Restart().SharedLogic.Get<PlayerStatsModule>().GetName());
        }
    }
}
