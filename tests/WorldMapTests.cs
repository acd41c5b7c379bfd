/*
 * Drives the world-map scene built in code: MapScene supplies globalMap_1's objects, StartOnMap
 * boots there, and Tap, Click and IslandButton stand in for the player. Ago moves saved timestamps
 * back by reflection to simulate time passing, and Play.Restart checks that trips, energy, regions
 * and random islands are saved. Module looks up the current core each time, so Travel, Energy and
 * Random follow the new core after a restart. Dispose removes the scene entries and fails the test
 * if any exception was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>J22 travel, J23 energy, J24 regions and random islands, on the world map scene.</summary>
    public class WorldMapTests : GameTest
    {
        /// <summary>The engine's part: globalMap_1's authored objects, one map island per Island row.</summary>
        private static void MapScene()
        {
            // Tagged MainCamera with a CameraMover; MapDrags reads the first camera's position.
            new GameObject("Main Camera", typeof(Camera), typeof(CameraMover)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var ui = Place<GlobalMapUI>();
            // The trip window's requirement prefab is set by reflection on its private child
            // object.
            Set(Field<object>(ui, "_startTripUi"), "_islandRequirementPrefab", Resources.Load<GameObject>("ResourceUIElement"));
            var travel = new GameObject("TravelManager").AddComponent<TravelManager>();
            // Filled below with one island per definition row.
            travel.AllIslands = new List<AreaIsland>();
            // A prefab the scene refers to: under an inactive holder, so only its copies run.
            var icon = new GameObject("OnIslandIcon");
            icon.transform.SetParent(new GameObject("prefabs").transform, false);
            icon.transform.parent.gameObject.SetActive(false);
            icon.AddComponent<Image>();
            icon.AddComponent<Button>();
            icon.AddComponent<OnIslandIcon>();
            Set(icon.GetComponent<OnIslandIcon>(), "_images", new[] { new Sprite(), new Sprite(), new Sprite() });
            // Names of islands configured as random; these get AreaIslandRandom, a hidden model
            // and a timer.
            var random = Definitions.GetAll<RandomIslandConfig>().Select(c => c.IslandName).ToList();
            var x = 0;
            // Islands are spaced 30 units apart along x (30, 60, ...); each object stays inactive
            // until its fields are set, so Unity defers its Awake until then.
            foreach (var row in Definitions.GetAll<Island>())
            {
                var go = new GameObject(row.Id) { tag = "Island" };
                go.SetActive(false);
                go.transform.position = new Vector3(x += 30, 0, 0);
                var island = (AreaIsland)go.AddComponent(random.Contains(row.Id) ? typeof(AreaIslandRandom) : typeof(AreaIsland));
                island.nameKey = row.Id;
                island._islandModel = new GameObject("model");
                island._islandModel.transform.SetParent(go.transform, false);
                island._islandModel.SetActive(!random.Contains(row.Id));
                if (random.Contains(row.Id))
                {
                    Set(island._islandModel.AddComponent<RandomIslandTimer>(), "_timerPrefab", Resources.Load<GameObject>("OnIslandTimer"));
                }
                // The row's region text must name an Areas value, or Enum.Parse throws.
                Set(island, "_region", Enum.Parse<GlobalMapRegionModule.Areas>(row.Region));
                Set(island, "_onIslandIcon", icon);
                travel.AllIslands.Add(island);
                go.SetActive(true);
            }
            // The raft's line renderer needs a material.
            Field<LineRenderer>(Place<RaftMover>(), "_renderer").materials = new[] { new Material() };
            Place<EnergyManager>();
            Place<EnergyUI>();
            Place<DestinationTitleUI>();
            // The second region starts locked and names region1_lighthouse, the island whose
            // arrival opens it in the tests.
            Set(Place<AreaManager>(), "_areas", new List<AreaModel>
            {
                new AreaModel(GlobalMapRegionModule.Areas.FirstRegion, 200, 0, 50, -50) { AreaEnabled = true, _regionMaterial = new Material() },
                new AreaModel(GlobalMapRegionModule.Areas.SecondRegion, 400, 200, 50, -50) { NeededLighthouse = "region1_lighthouse", _regionMaterial = new Material() }
            });
            // The random-island generator sits on the events controller's own object.
            var events = Place<GlobalMapEventsController>();
            Set(events, "_randomIslandGenerator", events.gameObject.AddComponent<RandomIslandGenerator>());
            Set(events, "_specialOfferManager", Place<SpecialOfferManager>());
        }

        /// <summary>A scene object as authored: its references to other parts of it are set.</summary>
        private static T Place<T>() where T : Component
        {
            // Loads the prefab named exactly like the type; a missing prefab makes Instantiate
            // throw.
            return Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
        }

        private static T Module<T>() where T : class, SharedLogic.ISharedModule => UnitySharedLogic.Instance.SharedLogic.Get<T>();

        private static RaftTravelModule Travel => Module<RaftTravelModule>();

        /// <summary>Starts a new game on the world map, running its objects' Start.</summary>
        private void StartOnMap()
        {
            // Loading globalMap_1 now runs MapScene, so the map exists whenever the game goes
            // there, including after restarts.
            Engine.SceneContents["globalMap_1"] = MapScene;
            Play.SceneContents("ReefIsland");
            Play.Start();
            Assert.Equal("globalMap_1", SceneManager.GetActiveScene().name);
            // A condition that is never true runs exactly three frames; the result is ignored.
            Engine.RunUntil(() => false, 3);
        }

        /// <summary>The player taps an island's icon (or an event island's timer) on the map.</summary>
        private static void Tap(string island)
        {
            // Matches icons and event timers by their island's nameKey and invokes the button's
            // onClick directly; First throws if none matches.
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is OnIslandIcon || b is OnIslandTimer)
                .First(i => Field<AreaIsland>(i, "_currentIsland").nameKey == island).GetComponent<Button>().onClick.Invoke();
        }

        private static void Click(object view, string button)
        {
            // A hidden button fails the assertion rather than being clicked.
            var b = Field<Button>(view, button);
            Assert.True(b.gameObject.activeInHierarchy);
            b.onClick.Invoke();
        }

        /// <summary>The button over the raft's island: Enter when docked, finish fast while sailing.</summary>
        private static void IslandButton() => Click(Object.FindObjectOfType<OnIslandButtonUI>(), "_button");

        private static EnergyModule Energy => Module<EnergyModule>();

        private static RandomIslandsGeneratorModule Random => Module<RandomIslandsGeneratorModule>();

        /// <summary>Time passes: a module's saved timestamp moves back by the given seconds.</summary>
        private static void Ago(object state, string field, long seconds)
        {
            // The field must hold a long, or the unboxing cast throws; seconds turn into
            // milliseconds, e.g. 150 s moves it back 150,000.
            Set(state, field, (long)Field<object>(state, field) - seconds * 1000);
        }

        public override void Dispose()
        {
            // The scene entries are removed so later tests load their own scenes.
            base.Dispose();
            Engine.SceneContents.Remove("globalMap_1");
            Engine.SceneContents.Remove("ReefIsland");
            Assert.Empty(Exceptions);
        }

        /// <summary>
        /// The first StartTripUI in the scene, found again at each use.
        /// </summary>
        private static StartTripUI Trip => Object.FindObjectOfType<StartTripUI>();

        [Fact]
        public void ChooseAnIslandSailThereAndLand()
        {
            StartOnMap();
            // No route leads from home to the volcano: a trip there doesn't start and takes none of its water.
            Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("food_water", 2);
            // The volcano lies in the locked second region; the trip neither starts nor spends
            // water.
            Object.FindObjectOfType<TravelManager>().StartNewTrip("region2_volcano", false, 0);
            Assert.False(Travel.GetIsTravel());
            Assert.Equal(2, Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Count("food_water"));
            // Two ropes are the reef trip's requirement; without them the trip is refused.
            Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("res_rope", 2);
            Tap("region1_reef");
            Assert.True(Field<GameObject>(Trip, "_startTripPanel").activeSelf);
            Assert.Equal("Pirate reef", Field<Text>(Trip, "_islandName").text);
            // The shown time, three minutes, matches the 179–180 s left right after starting.
            Assert.Equal("3m 0s", Field<TMPro.TextMeshProUGUI>(Trip, "_travelTime").text);
            Click(Trip, "_startTripButton");
            Assert.True(Travel.GetIsTravel());
            Assert.Equal("region1_reef", Travel.GetToTravel());
            Assert.InRange(Travel.GetTimeLeft(), 179, 180);
            // 150 of 180 s gone leaves 29–30.
            Ago(Field<object>(Travel, "State"), "StartTime", 150);
            Assert.InRange(Travel.GetTimeLeft(), 29, 30);

            // The trip is still running after the restart and completes within 1000 frames.
            Play.Restart();
            Assert.True(Travel.GetIsTravel());
            Assert.True(Engine.RunUntil(() => Travel.GetFromTravel() == "region1_reef", 1000));
            Assert.False(Travel.GetIsTravel());
            // The normal trip spent no energy: it stays at 50.
            Assert.Equal(50, Energy.GetCurrentEnergy());
            Engine.Frame();
            // Docked, the button is Enter and loads the island scene.
            IslandButton();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "ReefIsland", 3000));

            // Back on the map the landing brings up the wreck; at the next start it starts the lootbox offer, which the
            // game shows. The player closes it and drags the map.
            Core.SceneLoader.Load("globalMap_1");
            Assert.True(Engine.RunUntil(() => Random.GetIslandActive("region1_wreck"), 3000));
            Play.Restart();
            // Three frames after the restart the lootbox offer is shown.
            Assert.True(Engine.RunUntil(() => SimpleUI.SimpleUI.Instance.Get<SpecialOfferUI>()?.gameObject.activeSelf == true, 3));
            var offer = SimpleUI.SimpleUI.Instance.Get<SpecialOfferUI>();
            Assert.Equal("SpecialOfferLootbox", Field<string>(offer, "_specialOfferId"));
            Click(offer, "_closeButton");
            Assert.True(Engine.RunUntil(() => !SimpleUI.SimpleUI.Instance.IsActiveAny(), 90));
            Assert.True(MapDrags());
        }

        /// <summary>A one-finger drag: whether the map camera follows it.</summary>
        private static bool MapDrags()
        {
            var camera = Camera.allCameras[0].transform;
            var from = camera.position;
            Input.Touches.Add(new Touch { deltaPosition = new Vector2(40, 0), phase = TouchPhase.Moved });
            Engine.Frame();
            Input.Touches.Clear();
            return camera.position.x < from.x;
        }

        [Fact]
        public void FastTravelSpendsEnergyAndArrivesAtOnce()
        {
            StartOnMap();
            Tap("region1_lighthouse");
            // A fast trip to the lighthouse takes 5 energy, 50 to 45, and arrives within five
            // frames.
            Click(Trip, "_startFastTripButton");
            Assert.Equal(45, Energy.GetCurrentEnergy());
            Assert.True(Engine.RunUntil(() => Travel.GetFromTravel() == "region1_lighthouse", 5));

            // On to the reef at normal speed; halfway the on-island button finishes the trip for half the energy.
            Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("res_rope", 2);
            Tap("region1_reef");
            Click(Trip, "_startTripButton");
            // 60 s into the 180 s reef trip.
            Ago(Field<object>(Travel, "State"), "StartTime", 60);
            Engine.Frame();
            IslandButton();
            Assert.True(Travel.GetIsFastTravel());
            // Finishing fast costs 4 more: 45 to 41.
            Assert.Equal(41, Energy.GetCurrentEnergy());
            // Half of the 1.3 s fast trip is behind.
            Assert.InRange(Travel.GetTimeLeft(), 0, 1);
            Assert.True(Engine.RunUntil(() => Travel.GetFromTravel() == "region1_reef", 100));
        }

        [Fact]
        public void ATripIsRefusedForWantOfItemsOrEnergy()
        {
            StartOnMap();
            var inventory = Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>();
            Tap("region1_reef");
            // With no ropes the trip is refused with a yes/no dialog.
            Click(Trip, "_startTripButton");
            Assert.NotNull(Object.FindObjectOfType<SimpleUI.YesNoDialog.YesNoDialog>());
            Assert.False(Travel.GetIsTravel());

            // 50 − 45 leaves 5; the fast trip is refused, the recovery panel opens and the energy
            // stays at 5.
            Energy.SpendEnergy(45);
            Click(Trip, "_startFastTripButton");
            Assert.True(Field<Component>(Trip, "_energyRecoveryPanel").gameObject.activeSelf);
            Assert.Equal(5, Energy.GetCurrentEnergy());

            // With three ropes the trip starts and takes two, leaving one.
            inventory.Add("res_rope", 3);
            Click(Trip, "_startTripButton");
            Assert.Equal("region1_reef", Travel.GetToTravel());
            Assert.Equal(1, inventory.Count("res_rope"));
        }

        [Fact]
        public void EnergyRecoversOverTimeAndIsBoughtWithCoinsOrAnAd()
        {
            StartOnMap();
            var money = Module<SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModule>();
            Energy.SpendEnergy(40);
            // Spending 40 leaves 10; moving the refresh time back 601 s brings it to 12.
            Ago(Field<object>(Energy, "State"), "StartEnergyRefreshTime", 601);
            Assert.Equal(12, EnergyManager.instance.GetEnergyCount());
            // Five frames let the counter text catch up.
            Engine.RunUntil(() => false, 5);
            Assert.Equal("12/50", Field<TMPro.TextMeshProUGUI>(Object.FindObjectOfType<EnergyUI>(), "_counter").text);

            var recovery = Field<EnergyRecovery>(Trip, "_energyRecoveryPanel");
            recovery.Show();
            // Buying with coins refills to 50 and leaves 5 coins; a second buy leaves the coins at
            // 5.
            Click(recovery, "_buyButton");
            Assert.Equal(50, Energy.GetCurrentEnergy());
            Assert.Equal(5, money.GetMoneyAmount());
            Click(recovery, "_buyButton");
            Assert.Equal(5, money.GetMoneyAmount());

            Energy.SpendEnergy(50);
            recovery.Show();
            // Watching an ad refills to 50 again; the next restart counts it as one reward.
            Click(recovery, "_watchAdButton");
            Assert.Equal(50, Energy.GetCurrentEnergy());
            Energy.SpendEnergy(20);

            Play.Restart();
            // The 30 left after spending 20 survives the restart.
            Assert.Equal(30, Energy.GetCurrentEnergy());
            Assert.Equal(1, Field<int>(Field<object>(Energy, "State"), "EnergyRewardCount"));
        }

        [Fact]
        public void ARegionOpensAndEventIslandsAppearAndExpire()
        {
            StartOnMap();
            var regions = Module<GlobalMapRegionModule>();
            Assert.False(regions.IsRegionActive("SecondRegion"));
            Tap("region1_lighthouse");
            Click(Trip, "_startFastTripButton");
            // Arriving at the lighthouse opens the second region.
            Assert.True(Engine.RunUntil(() => regions.IsRegionActive("SecondRegion"), 100));
            Engine.Frame();
            // The lighthouse is reached, not landed on: Enter hides there.
            Assert.False(Field<Button>(Object.FindObjectOfType<OnIslandButtonUI>(), "_button").gameObject.activeSelf);
            Module<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("res_rope", 2);
            Tap("region1_reef");
            Click(Trip, "_startFastTripButton");
            Assert.True(Engine.RunUntil(() => Travel.GetFromTravel() == "region1_reef", 100));
            Engine.Frame();
            IslandButton();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "ReefIsland", 3000));

            // Back on the map, having landed on the reef with energy to spare: the wreck appears.
            Play.Restart();
            Engine.RunUntil(() => false, 3);
            Assert.True(regions.IsRegionActive("SecondRegion"));
            // The now open region's volcano has a map icon.
            Assert.Contains(Object.FindObjectsOfType<OnIslandIcon>(), i => Field<AreaIsland>(i, "_currentIsland").nameKey == "region2_volcano");
            Assert.True(Random.GetIslandActive("region1_wreck"));
            Assert.NotNull(Object.FindObjectOfType<EventIslandShow>());
            var wreck = TravelManager.instance.GetIslandByName("region1_wreck");
            Assert.True(wreck._islandModel.activeSelf);
            // About 72 s are left on the wreck; the timer text shows one minute and eleven or
            // twelve seconds.
            Assert.InRange(Random.GetTimeLeft("region1_wreck"), 71, 72);
            Assert.Matches("00:01:1[12]", Field<TMPro.TextMeshProUGUI>(Object.FindObjectOfType<OnIslandTimer>(), "_text").text);

            // The player closes the pop-up and, once the scene's fade is over, drags the map again.
            var shown = Object.FindObjectOfType<EventIslandShow>();
            Click(shown, "_closeWindow");
            Assert.True(Engine.RunUntil(() => !SimpleUI.SimpleUI.Instance.IsActiveAny(), 90));
            Assert.False(shown.gameObject.activeSelf);
            Assert.True(MapDrags());

            // Its time is shorter than the normal trip: only fast travel reaches it.
            Tap("region1_wreck");
            Click(Trip, "_startTripButton");
            Assert.False(Travel.GetIsTravel());

            // Reaches the saved random-island entry by reflection; moving its start back 73 s
            // outruns the 72 left, so the model hides and the island stays inactive after a
            // restart.
            var state = Field<Dictionary<int, RandomGenIsland>>(Field<object>(Random, "State"), "AllRandomIslands").Values.First(i => i.Name == "region1_wreck");
            state.StartTime -= 73000;
            Assert.True(Engine.RunUntil(() => !wreck._islandModel.activeSelf, 300));
            Assert.False(Random.GetIslandActive("region1_wreck"));
            Play.Restart();
            Assert.False(Random.GetIslandActive("region1_wreck"));
        }

        [Fact]
        public void ARegionOpensOnAnArrivalWhileTheGameWasClosed()
        {
            StartOnMap();
            Tap("region1_lighthouse");
            Click(Trip, "_startTripButton");
            // The trip is aged 60 s and the game restarts mid-trip; the arrival processed after
            // the restart must still open the region.
            Ago(Field<object>(Travel, "State"), "StartTime", 60);

            Play.Restart();
            Assert.True(Engine.RunUntil(() => Module<GlobalMapRegionModule>().IsRegionActive("SecondRegion"), 100));
        }
    }
}
