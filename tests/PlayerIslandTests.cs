/*
 * End-to-end tests that run the whole game in the test process. All but the last test start a
 * fresh game through Play.Start, which uses a new temporary save folder, and most complete the
 * tutorial and enter an island. They then act through UI buttons, private fields and methods
 * reached by reflection, and direct module calls, and check the results in the shared-logic
 * modules and the scene. Time only moves when a test calls Engine.Frame or Engine.RunUntil, so
 * each action is followed by the frames it needs. Many tests end with Play.Restart, which saves,
 * quits and reloads from the same folder, to prove the state was written to the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Weapons;
using Core.Interactions.Concrete;
using UnityEngine.SceneManagement;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using Core.Character;
using Core.Character.FirstPersonHands;
using ConcreteSharedLogic.src;
using Core.Environments;
using CustomInput;
using UnityEngine.EventSystems;
using Core.Stats;
using SimpleUI.Inventory;
using TMPro;
using UnityEngine.UI;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class PlayerIslandTests
    {
        /// <summary>
        /// xUnit's per-test output; the Exceptions helper writes each captured exception here.
        /// </summary>
        private readonly ITestOutputHelper _out;
        public PlayerIslandTests(ITestOutputHelper o) { _out = o; }

        /// <summary>
        /// Runs the action while listening for logged exceptions and returns them, so a caller can
        /// Assert.Empty on the result. The listener is removed in finally, so an assertion that
        /// fails inside the action cannot leave it attached for later tests. Only exceptions
        /// reported through Application.logMessageReceived during the action are collected.
        /// </summary>
        private List<string> Exceptions(Action action)
        {
            var errors = new List<string>();
            // Each entry is prefixed with the active scene's name, which tells which island threw
            // when many are entered in one game.
            Application.LogCallback log = (c, s, t) => { if (t == LogType.Exception) errors.Add(SceneManager.GetActiveScene().name + ": " + c + "\n" + s); };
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
            // Every island definition's scene is entered in turn within one game, without a
            // restart, so each load also follows the one before it.
            foreach (var scene in Definitions.GetAll<Island>().Select(i => i.SceneName))
            {
                // The extra frame lets the island's first-frame code run while exceptions are
                // still being captured.
                Assert.Empty(Exceptions(() => { Play.Island(scene); Engine.Frame(); }));
                var map = InslandsMapping.GetMap(scene);
                var state = logic.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo(scene);
                // Both key sets are sorted before comparing, so only the set of object ids matters
                // and not the order the two collections hold them in.
                Assert.Equal(map.Objects.Keys.OrderBy(k => k), state.Objects.Keys.OrderBy(k => k));
            }
        }
    
        /// <summary>
        /// Starts a fresh game, sets the tutorial step to Completed before the island loads so the
        /// island's code reads Completed when it starts, then enters HomeLocation with no exception
        /// allowed. Returns the shared logic core for module calls.
        /// </summary>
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
            // Counts OnStarved invocations, so the test can require exactly one even though hunger
            // is pushed far past zero.
            var starved = 0;
            player.GetComponent<SharedLogicPlayerStats>().OnStarved.AddListener(() => starved++);

            // Waits up to 600 frames for the first stats tick. Hunger and thirst must then be
            // exactly 99, which means one tick lowers each by exactly 1.
            Assert.True(Engine.RunUntil(() => stats.GetHunger() < 100, 600));
            Assert.Equal(99, stats.GetHunger());
            Assert.Equal(99, stats.GetThirst());
            // From 99, a change of -200 takes hunger below zero; starving must fire once and not
            // once per point.
            stats.AddHunger(-200);
            Assert.Equal(1, starved);
            // While starving, health falls on the following tick, from 100 to 99.
            Assert.True(Engine.RunUntil(() => stats.GetHealth() < 100, 600));
            Assert.Equal(99, stats.GetHealth());

            // The attacker is a bare object tagged Enemy; nothing else about it is needed for the
            // damage path.
            var pirate = new GameObject("Pirate") { tag = "Enemy" };
            var receiver = player.GetComponent<DamageReceiver>();
            receiver.Damage(30, pirate);
            // Without armor 30 damage costs the full 30: 99 becomes 69.
            Assert.Equal(69, stats.GetHealth());
            var inventory = logic.Get<PlayerInventoryModule>();
            inventory.Add("armor_shirt_copper", 1);
            // The copper shirt is equipped into armor slot 0 from whatever inventory index it
            // landed at.
            logic.Get<EquipmentModule>().EquipArmor(0, inventory.GetIndexOf("armor_shirt_copper"), EquipType.shirt);
            receiver.Damage(30, pirate);
            // With the shirt on, the same 30 damage costs only 25: 69 becomes 44.
            Assert.Equal(44, stats.GetHealth());

            // Wood is added just before death so the test can see it move from the player's
            // inventory into the corpse.
            inventory.Add("res_wood", 5);
            // 100 damage from 44 health kills; the frame lets the death handling record the
            // unfinished death.
            receiver.Damage(100, pirate);
            Engine.Frame();
            var islands = logic.Get<IslandObjectsModule>();
            Assert.True(islands.GetDieInfo().NotFinished);
            Assert.Equal("HomeLocation", islands.GetDieInfo().IslandName);

            // The death animation's state is entered, the screen fades and the game opens the pop-up.
            Assert.True(Engine.RunUntil(() => SimpleUI.SimpleUI.Instance.Get<DeadPopUp>()?.gameObject.activeSelf == true, 600));
            // The stats ticker is off while dead, so hunger and thirst stop changing on the death
            // screen.
            Assert.False(player.GetComponent<StatsTicker>().enabled);
            var popUp = SimpleUI.SimpleUI.Instance.Get<DeadPopUp>();
            // The respawn button is reached through its private field and clicked like a tap.
            Field<Button>(popUp, "_respawnButton").onClick.Invoke();
            // Respawning reloads HomeLocation; the wait ends only when the scene is active and a
            // DeadPlayer body stands in it.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "HomeLocation" && GameObject.FindObjectOfType<DeadPlayer>() != null, 3000));
            var corpse = islands.GetDieInfo().InventoryId;
            // The corpse storage holds the 5 wood and the equipped shirt, while the player's own
            // inventory has no wood and health is back at 100.
            Assert.Equal(5, logic.Get<StoragesModule>().Count(corpse, "res_wood"));
            Assert.Equal(1, logic.Get<StoragesModule>().Count(corpse, "armor_shirt_copper"));
            Assert.Equal(0, inventory.Count("res_wood"));
            Assert.Equal(100, stats.GetHealth());

            // After a save and reload the same corpse id and its contents are still there.
            logic = Play.Restart().SharedLogic;
            Assert.Equal(corpse, logic.Get<IslandObjectsModule>().GetDieInfo().InventoryId);
            Assert.Equal(5, logic.Get<StoragesModule>().Count(corpse, "res_wood"));

            // Back on the island, the body emptied by Take all is unregistered once the view closes; opening the chest then
            // leaves the body's InventoryStorage to the collector, whose finalizer must not throw for the gone storage.
            Play.Island("HomeLocation");
            // Entering the island again replaced the scene's objects, so the player is looked up
            // afresh.
            player = GameObject.FindWithTag("Player");
            GameObject.FindObjectOfType<DeadPlayer>().GetComponent<BoxInteraction>().Run(player);
            var view = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
            // The button is found by its hierarchy path in the view, so renaming those objects
            // breaks this lookup.
            view.transform.Find("_otherInventory/_takeAllButton").GetComponent<Button>().onClick.Invoke();
            // Up to 60 frames are allowed for the emptied corpse storage to be removed after its
            // view closes.
            Assert.True(Engine.RunUntil(() => !logic.Get<StoragesModule>().Contains(corpse), 60));
            Assert.Equal(5, logic.Get<PlayerInventoryModule>().Count("res_wood"));
            // Opening the island's chest is what releases the body's storage.
            GameObject.FindObjectOfType<IslandBox>().GetComponent<BoxInteraction>().Run(player);
            Assert.True(Engine.RunUntil(() => view.gameObject.activeSelf, 600));
            // Forcing a collection and waiting for finalizers makes that finalizer run inside this
            // test, where a thrown exception is seen, rather than at an unknown later point.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void J14_ABlackMarkRevivesThePlayerOnHisIslandWithHisThingsRefusedWithoutOne()
        {
            var logic = OnHomeIsland();
            var marks = logic.Get<BlackMarkModule>();
            // All marks are spent so the player has none when he dies.
            marks.SpendMarks(marks.GetMarksAmount());
            logic.Get<PlayerInventoryModule>().Add("res_wood", 5);
            // 200 damage kills from full health.
            GameObject.FindWithTag("Player").GetComponent<DamageReceiver>().Damage(200, new GameObject("Pirate") { tag = "Enemy" });
            Assert.True(Engine.RunUntil(() => SimpleUI.SimpleUI.Instance.Get<DeadPopUp>()?.gameObject.activeSelf == true, 600));
            var popUp = SimpleUI.SimpleUI.Instance.Get<DeadPopUp>();
            // The field is found by this exact name; it must match the name the pop-up declares.
            var resurrect = Field<Button>(popUp, "_ressurectButton");

            // With no marks, Resurrect only opens the black mark panel: the death stays
            // unfinished.
            resurrect.onClick.Invoke();
            var panel = SimpleUI.SimpleUI.Instance.Get<BlackMarkPanel>();
            Assert.True(panel.gameObject.activeSelf);
            Assert.True(logic.Get<IslandObjectsModule>().GetDieInfo().NotFinished);
            // The panel's Close gives DeadPopUp back its buttons; Resurrect opens the panel again.
            panel.transform.Find("Panel/Close").GetComponent<Button>().onClick.Invoke();
            Assert.False(panel.gameObject.activeSelf);
            // After Close the pop-up must be the last active sibling again, on top of the UI.
            Assert.True(SimpleUI.SimpleUI.Instance.IsLastActiveSibling<DeadPopUp>());
            resurrect.onClick.Invoke();
            Assert.True(panel.gameObject.activeSelf);

            // The player buys a mark for 10 coins in the panel, which closes.
            Field<Button>(panel.GetComponentsInChildren<BlackMarkObject>()[0], "_buyButton").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => !panel.gameObject.activeSelf, 90));
            Assert.Equal(1, marks.GetMarksAmount());
            // Resurrect now spends the mark: the player revives on his island with health 100, his
            // 5 wood and no death record, and this survives a restart.
            resurrect.onClick.Invoke();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "HomeLocation" && GameObject.FindWithTag("Player")?.GetComponent<SharedLogicPlayerStats>().IsDied() == false, 3000));
            Assert.Equal(0, marks.GetMarksAmount());
            Assert.Null(logic.Get<IslandObjectsModule>().GetDieInfo());
            Assert.Equal(5, logic.Get<PlayerInventoryModule>().Count("res_wood"));
            Assert.Equal(100, logic.Get<PlayerStatsModule>().GetHealth());
            logic = Play.Restart().SharedLogic;
            Assert.Null(logic.Get<IslandObjectsModule>().GetDieInfo());
            Assert.Equal(0, logic.Get<BlackMarkModule>().GetMarksAmount());
        }

        [Fact]
        public void J15_ExperienceRaisesTheLevelGrantsASkillPointAndTheHudFollows()
        {
            var logic = OnHomeIsland();
            // The skill point count before any XP is the baseline; a level-up must add exactly
            // one.
            var points = logic.Get<SkillpointsModule>().GetPoints();
            var hud = SimpleUI.SimpleUI.Instance.Get<UI.PlayerControls.HUDView>();
            var indicator = hud.GetComponentInChildren<XPIndicator>();
            // The inventory button opens the view that holds the level and name panel, so it
            // exists when looked up.
            Field<Button>(hud, "_inventoryButton").onClick.Invoke();
            var view = SimpleUI.SimpleUI.Instance.Get<InventoryView>().GetComponentInChildren<LevelAndNameView>();

            // 120 XP is enough for level 2 and not level 3, as the asserts show.
            logic.Get<ExperienceModule>().AddXPByReason(120);
            logic.Get<PlayerStatsModule>().ChangeName("Crusoe");
            // One frame lets the views pick up the new level and name.
            Engine.Frame();
            Assert.Equal("2", Field<TextMeshProUGUI>(view, "_level").text);
            Assert.Equal("Crusoe", Field<TextMeshProUGUI>(view, "_playerName").text);

            Assert.Equal(2, logic.Get<ExperienceModule>().GetLvl());
            Assert.Equal(points + 1, logic.Get<SkillpointsModule>().GetPoints());
            // The HUD indicator shows the same level with its "Lvl. " prefix.
            Assert.Equal("Lvl. 2", Field<TextMeshProUGUI>(indicator, "_text").text);
            logic = Play.Restart().SharedLogic;
            // XP and skill points are both read from the save after the restart.
            Assert.Equal(120, logic.Get<ExperienceModule>().GetXP());
            Assert.Equal(points + 1, logic.Get<SkillpointsModule>().GetPoints());
        }

        [Fact]
        public void J16_TheNameTypedInTheFieldIsSavedAndShownByTheViews()
        {
            var logic = OnHomeIsland();
            var hud = SimpleUI.SimpleUI.Instance.Get<UI.PlayerControls.HUDView>();
            Field<Button>(hud, "_inventoryButton").onClick.Invoke();
            // The name object carries both the input field and the text that displays it.
            var name = SimpleUI.SimpleUI.Instance.Get<InventoryView>().transform.Find("LevelAndName/Name");

            // Setting TMP_InputField.text raises its value-changed event as typing would, which is
            // what stores the name.
            name.GetComponent<TMP_InputField>().text = "Robinson";

            Assert.Equal("Robinson", logic.Get<PlayerStatsModule>().GetName());
            Assert.Equal("Robinson", name.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Robinson", Play.Restart().SharedLogic.Get<PlayerStatsModule>().GetName());
        }
    
        /// <summary>
        /// Presses and releases a HUD button with no pointer data, then gives it two frames so the
        /// code reading the button and whatever it starts have run before the caller checks.
        /// </summary>
        private static void Tap(string button)
        {
            CustomButton.AllButtons[button].OnPointerDown(null);
            CustomButton.AllButtons[button].OnPointerUp(null);
            Engine.Frame();
            Engine.Frame();
        }

        [Fact]
        public void J17_TheHudControlsMoveLookAttackSitAndAutoHarvestRunsToATreeAndChopsIt()
        {
            var logic = OnHomeIsland();
            logic.Get<PlayerInventoryModule>().Add("tool_axe_stone", 1);
            var player = GameObject.FindWithTag("Player");
            var control = player.GetComponent<FirstPersonControl>();
            var hud = SimpleUI.SimpleUI.Instance.Get<UI.PlayerControls.HUDView>();
            // The starting yaw, compared after the touch pad drag.
            var yaw = player.transform.eulerAngles.y;
            var stick = hud.GetComponentInChildren<CustomJoyStick>();
            // Position on the ground plane only, so height changes do not count as movement.
            Func<Vector2> at = () => new Vector2(player.transform.position.x, player.transform.position.z);
            var start = at();

            // The captain's quest dialog holds the player until closed.
            SimpleUI.Dialog.Instance.GetCloseButton().onClick.Invoke();
            // One touch is listed so the joystick sees a finger on the screen during the drag.
            Input.Touches.Add(new Touch());
            // Pressed at (100, 100) and dragged 80 pixels up, the stick pushes forward.
            stick.OnPointerDown(new PointerEventData(null) { position = new Vector2(100, 100) });
            stick.OnDrag(new PointerEventData(null) { position = new Vector2(100, 180) });
            // The condition is never true, so this runs exactly 30 frames; its false result is
            // ignored on purpose.
            Engine.RunUntil(() => false, 30);
            // Thirty frames of forward input move the player between 1 and 10 units.
            Assert.InRange((at() - start).magnitude, 1, 10);
            // The finger slides back onto the stick's center: the player stops where he is.
            stick.OnDrag(new PointerEventData(null) { position = new Vector2(100, 100) });
            Engine.Frame();
            start = at();
            Engine.RunUntil(() => false, 10);
            // With the finger back on the center the player barely moves: under 0.01 units in 10
            // frames.
            Assert.InRange((at() - start).magnitude, 0, 0.01f);
            // Lifting the finger removes all input, so the position must not change at all.
            Input.Touches.Clear();
            Engine.Frame();
            start = at();
            Engine.RunUntil(() => false, 10);
            Assert.Equal(start, at());

            // A touch pad press with a 40-pixel horizontal delta must turn the player.
            hud.GetComponentInChildren<CustomTouchPad>().OnPointerDown(new PointerEventData(null) { delta = new Vector2(40, 0) });
            Engine.Frame();
            Assert.NotEqual(yaw, player.transform.eulerAngles.y);

            // Holding Attack for one frame sets the animator's attack flag; the button is released
            // so it does not stay held.
            CustomButton.AllButtons["Attack"].OnPointerDown(null);
            Engine.Frame();
            Assert.True(player.GetComponent<Animator>().GetBool(AnimatorHashes.isAttack));
            CustomButton.AllButtons["Attack"].OnPointerUp(null);

            // Sit toggles: the first tap crouches, the second returns to running.
            Tap("Sit");
            Assert.Equal(FirstPersonControl.MoveStyle.Crouch, control.CurrentMoveStyle);
            Tap("Sit");
            Assert.Equal(FirstPersonControl.MoveStyle.Run, control.CurrentMoveStyle);

            Tap("AutoHarvest");
            Assert.True(player.GetComponent<Core.Character.InputSpace.PlayerAutoHarvester>().enabled);
            Assert.Equal(FirstPersonControl.ControlType.AutoHarvester, control.CurrentControlType);
            // The harvester runs the player to the nearest tree and chops it with the axe he carries.
            var tree = GameObject.FindObjectsOfType<ChopInteraction>().First(c => c.transform.position.x == 186);
            // Up to 1200 frames are allowed for the run to the tree and the start of chopping.
            Assert.True(Engine.RunUntil(() => tree.IsChopping(), 1200));
            Assert.InRange(Vector3.Distance(player.transform.position, tree.transform.position), 0, 2.5f);
            // The axe was only added to the inventory; the harvester equipped it itself.
            Assert.Equal("tool_axe_stone", logic.Get<EquipmentModule>().GetWeaponInfo().Id);
            // The harvester holds the Interact button down for the player.
            Assert.True(CustomButton.AllButtons["Interact"].GetButton());
            Assert.True(Engine.RunUntil(() => Field<bool>(player.GetComponent<FPCharacterAttacker>(), "_isUse"), 120));
        }

        // The player leaves the island by its raft: the HUD's Raft button shows the way to it; as he walks onto it the
        // engine sends its trigger OnTriggerEnter with his collider, and the dialog's Yes takes him to the world map.
        private static void LeaveByRaft()
        {
            // The island's single raft, whose position the route must end at.
            var raft = GameObject.FindObjectOfType<IslandRaft>();
            Tap("Raft");
            // Exactly one way notifier must exist, and its route ends a quarter unit above the
            // raft.
            var way = GameObject.FindObjectsOfType<ConcreteClient.Logic.UI.WayNotifier>().Single();
            Assert.Equal(raft.transform.position + Vector3.up * 0.25f, Field<List<Vector3>>(way, "_path").Last());
            Assert.True(raft.GetComponent<Collider>().isTrigger);
            // The trigger message is private, so it is invoked by reflection with the player's
            // collider.
            typeof(IslandRaft).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(raft, new object[] { GameObject.FindWithTag("Player").GetComponent<Collider>() });
            Field<Button>(GameObject.FindObjectOfType<SimpleUI.YesNoDialog.YesNoDialog>(), "_yesButton").onClick.Invoke();
            // The Yes answer loads the world map within 3000 frames.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "globalMap_1", 3000));
        }

        [Fact]
        public void J18_J19_ChoppedTreesAndOpenedChestsKeepTheirStateAndTreesRenewOnlyAfterTheirTime()
        {
            var logic = OnHomeIsland();
            var inventory = logic.Get<PlayerInventoryModule>();
            var equipment = logic.Get<EquipmentModule>();
            inventory.Add("tool_axe_stone", 1);
            // The axe goes into weapon slot 0 so each chop below spends its durability.
            equipment.EquipWeapon(0, inventory.GetIndexOf("tool_axe_stone"));
            var tree = GameObject.FindObjectsOfType<InteractableIslandObject>().First(o => o.transform.position.x == 186);
            var xp = logic.Get<ExperienceModule>().GetXP();
            // Each pass spends the tree's durability cost on the axe and extracts one chop, until
            // no chops remain.
            while (tree.GetRemainingChopCount() > 0)
            {
                equipment.ProceedInteract(tree.GetDurabilityCost());
                tree.Extract();
            }
            // The wood from a tree varies, between 3 and 5 pieces.
            Assert.InRange(inventory.Count("res_wood"), 3, 5);
            // The fallen tree gives 15 XP and the axe ends at 94 durability.
            Assert.Equal(xp + 15, logic.Get<ExperienceModule>().GetXP());
            Assert.Equal(94, equipment.GetInfo().GetEquip(EquipType.weapon).Durability);

            var chest = GameObject.FindObjectOfType<IslandBox>().GetComponent<BoxInteraction>().Id;
            var storages = logic.Get<StoragesModule>();
            // Only non-empty slots are listed, so the chest must start with at least one item.
            var loot = storages.GetAllElements(chest).Where(e => !e.IsEmpty()).Select(e => e.ItemId).ToList();
            Assert.NotEmpty(loot);
            storages.TakeAllFromToPlayerInventory(chest);
            Assert.True(storages.IsEmpty(chest));

            // Leaving by raft moves the player to the world map before the game saves on quit.
            LeaveByRaft();
            logic = Play.Restart().SharedLogic;
            // After the restart the game opens on HomeLocation.
            Assert.Equal("HomeLocation", SceneManager.GetActiveScene().name);
            var islands = logic.Get<IslandObjectsModule>();
            // Object 1 is dead and object 5 keeps the chest's storage, which stays empty; the tree
            // at x 186 is not rebuilt.
            Assert.False(islands.GetIslandObjectInfo("HomeLocation", 1).IsAlive);
            Assert.Equal(chest, islands.GetIslandObjectInfo("HomeLocation", 5).InventoryId);
            Assert.True(logic.Get<StoragesModule>().IsEmpty(chest));
            Assert.Null(GameObject.FindObjectsOfType<InteractableIslandObject>().FirstOrDefault(o => o.transform.position.x == 186));

            // Moving object 1's renewal timestamp 600000 back places its renewal time in the past.
            islands.GetIslandInfo("HomeLocation").RenewableObjectsTimestamps[1] -= 600000;
            // Leaving and entering again makes the island rebuild its objects, which now brings
            // the tree back.
            LeaveByRaft();
            Play.Island("HomeLocation");
            Assert.True(islands.GetIslandObjectInfo("HomeLocation", 1).IsAlive);
            Assert.NotNull(GameObject.FindObjectsOfType<InteractableIslandObject>().FirstOrDefault(o => o.transform.position.x == 186));
        }

        [Fact]
        public void J20_TheAimingButtonTurnsOntoACrabInSightAndAHitCrabFleesDiesAndLeavesItsLoot()
        {
            // The tutorial is completed before Lighthouse is entered, as OnHomeIsland does for
            // HomeLocation.
            var logic = Play.Start().SharedLogic;
            logic.Get<TutorialModule>().SetStep(TutorialStep.Completed);
            Play.Island("Lighthouse");
            var player = GameObject.FindWithTag("Player");
            // The mob nearest the player is the one he aims at.
            var crab = GameObject.FindObjectsOfType<IslandMob>().OrderBy(m => Vector3.Distance(m.transform.position, player.transform.position)).First();
            var to = crab.transform.position - player.transform.position;
            // The player has turned to 30 degrees left of the crab; nothing stands between them.
            player.transform.rotation = Quaternion.Euler(0, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg - 30, 0);
            // Aiming then has 30 frames to turn the camera within 5 degrees of the crab's ranged
            // aim point.
            Tap("Aiming");
            Engine.RunUntil(() => false, 30);
            var camera = player.GetComponent<FirstPersonControl>().CameraParent.transform;
            Assert.InRange(Vector3.Angle(camera.forward, crab.GetRangedAimPoint().position - camera.position), 0, 5);
            var xp = logic.Get<ExperienceModule>().GetXP();

            // A 10-damage hit makes the crab flee, at a top speed of 1.
            crab.Damage(10, player);
            Engine.Frame();
            Assert.True(crab.GetComponent<Core.Character.AI.SafetyInput>().GetFleed());
            Assert.Equal(1f, crab.GetComponent<Pathfinding.AIPath>().maxSpeed);
            // 30 more damage kills it, for 10 XP, one raw meat in its body's storage and one crab
            // kill in the statistics.
            crab.Damage(30, player);

            Assert.True(crab.IsDead);
            Assert.Equal(xp + 10, logic.Get<ExperienceModule>().GetXP());
            var body = crab.GetComponent<BoxInteraction>().Id;
            Assert.Equal(1, logic.Get<StoragesModule>().Count(body, "food_meat_raw"));
            Assert.Equal(1, logic.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "mob_crab"));
        }

        [Fact]
        public void J19_APickUpByHandFillsTheInventoryAndStaysGone()
        {
            var logic = OnHomeIsland();
            var player = GameObject.FindWithTag("Player");
            var inventory = logic.Get<PlayerInventoryModule>();
            // Sums the three kinds of items a hand pick-up can give, so any mix of them counts.
            Func<int> drops = () => new[] { "res_grass", "food_berries", "res_seeds" }.Sum(inventory.Count);
            var had = drops();
            var pickup = GameObject.FindObjectOfType<PickupInteraction>();

            // What the interaction detector runs on the object aimed at when Interact is down.
            pickup.Run(player);
            // Running the pick-up starts the animation; the item moves only when the animation
            // event fires.
            Assert.True(player.GetComponent<Animator>().GetBool(AnimatorHashes.PickUp));
            // The engine would call PickUp from the animation; the test calls it directly.
            Event(player.GetComponent<FPCharacterAttacker>(), "PickUp");
            Engine.Frame();

            // The picked object is gone from the scene, the inventory grew, and after a restart
            // object 6 stays dead.
            Assert.Null(GameObject.FindObjectOfType<PickupInteraction>());
            Assert.True(drops() > had);
            logic = Play.Restart().SharedLogic;
            Assert.False(logic.Get<IslandObjectsModule>().GetIslandObjectInfo("HomeLocation", 6).IsAlive);
        }

        // An animation event: the engine calls the method it names.
        private static object Event(object target, string method, params object[] args)
        {
            // Looks up a public or non-public instance method by name and calls it with the given
            // arguments. The name must be unique among the type's methods, as GetMethod with only
            // a name throws on overloads.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Adds one of the item, equips it into weapon slot 0, and fires the weapon change
        /// animation event; after one frame the new tool of type T is found under the player.
        /// </summary>
        private static T Wield<T>(SharedLogic.Core.SharedLogicCore logic, GameObject player, string item) where T : AbstractTool
        {
            var bag = logic.Get<PlayerInventoryModule>();
            bag.Add(item, 1);
            logic.Get<EquipmentModule>().EquipWeapon(0, bag.GetIndexOf(item));
            Event(player.GetComponent<FPWeaponChanger>(), "ChangeWeapon");
            Engine.Frame();
            return player.GetComponentInChildren<T>();
        }

        [Fact]
        public void J20_AnAggroMobSpawnsFarthestAwayRunsAtThePlayerAttacksAndDiesToMeleeAndRangedHits()
        {
            var logic = Play.Start().SharedLogic;
            logic.Get<TutorialModule>().SetStep(TutorialStep.Completed);
            // The standard island contents are wrapped so the scene also gets two aggro mob points
            // at z 1 and z 8.
            Play.SceneContents("ReefIsland");
            var scene = Engine.SceneContents["ReefIsland"];
            Engine.SceneContents["ReefIsland"] = () =>
            {
                scene();
                foreach (var z in new[] { 1, 8 }) new GameObject("Point") { tag = "AggroMobPoint" }.transform.position = new Vector3(0, 0, z);
            };
            Assert.Empty(Exceptions(() =>
            {
                Core.SceneLoader.Load("ReefIsland");
                Assert.True(Engine.RunUntil(() => GameObject.FindObjectOfType<AggroIslandMob>() != null, 6000));
                var mob = GameObject.FindObjectOfType<AggroIslandMob>();
                var player = GameObject.FindWithTag("Player");
                // The mob spawns at the point at z 8, not the one at z 1.
                Assert.Equal(new Vector3(0, 0, 8), mob.transform.position);
                // The player stands still (no ground holds him); the pirate runs at him at its run speed
                // and attacks once within reach.
                Assert.True(Engine.RunUntil(() => { player.transform.position = new Vector3(0, 0, 0.5f); return Field<bool>(mob.GetComponent<CharacterAttacker>(), "_isAttack"); }, 300));
                // The mob stops between 2 and 2.5 units away, having moved at 1.2, compared to 3
                // decimal places.
                Assert.InRange(Vector3.Distance(player.transform.position, mob.transform.position), 2, 2.5f);
                Assert.Equal(1.2f, mob.GetComponent<Pathfinding.AIPath>().velocity.magnitude, 3);
                // The attack's animation event deals 10 damage: 100 becomes 90.
                Event(mob.GetComponent<Core.Character.AI.HumanoidInput>(), "MobAttackEvent");
                Assert.Equal(90, logic.Get<PlayerStatsModule>().GetHealth());

                var machete = Wield<MeleeWeapon>(logic, player, "weapon_machete_iron");
                // The first attack event brings the mob to 80 health.
                Event(player.GetComponent<FPCharacterAttacker>(), "SendEvent");
                Assert.Equal(80, mob.Health);
                // Physics casts hit nothing here, so the machete's first hit slot is filled with
                // the mob's controller before Hit reads it.
                Field<RaycastHit[]>(machete, "_hits")[0] = new RaycastHit { collider = mob.GetComponent<CharacterController>() };
                Event(machete, "Hit", 1, machete.OverridedDamage, player);
                // The machete hit brings the mob to 60 and leaves it at 149 durability.
                Assert.Equal(60, mob.Health);
                Assert.Equal(149, logic.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability);

                // The player is placed again so the pistol, once drawn, picks the mob as its
                // closest target.
                player.transform.position = new Vector3(0, 0, 0.5f);
                var pistol = Wield<RangedWeapon>(logic, player, "firearm_handmade_pistol_iron");
                var target = Field<Transform>(pistol, "_closestTarget");
                Assert.Same(mob.GetRangedAimPoint(), target);
                var xp = logic.Get<ExperienceModule>().GetXP();
                // Two pistol hits on the aim point kill the mob from 60, for 40 XP and one pirate
                // kill.
                Event(pistol, "Hit", target, pistol.OverridedDamage, pistol.gameObject);
                Event(pistol, "Hit", target, pistol.OverridedDamage, pistol.gameObject);
                Assert.True(mob.IsDead);
                Assert.Equal(xp + 40, logic.Get<ExperienceModule>().GetXP());
                Assert.Equal(1, logic.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "mob_pirate"));
            }));
        }

        [Fact]
        public void ADropTableRollsByItsWeightsAndRepeatsForTheSameSeedAndStep()
        {
            // Only the shared logic is created here, with no game, scene or save.
            var drops = ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic().Get<DropModule>();
            // The palm tree drop is rolled 1000 times and its first item's count is kept each
            // time.
            var counts = Enumerable.Range(0, 1000).Select(i => drops.GetDrop("drop_tree_palm").Items[0].Count).ToList();
            // A count of 3 must come out between 720 and 880 times, the band the drop's weights
            // allow.
            Assert.InRange(counts.Count(c => c == 3), 720, 880);
            // Two calls with the same arguments must give the same items and counts, compared as
            // id and count strings.
            var first = drops.GetDrop("drop_chest_pirate", 7);
            var again = drops.GetDrop("drop_chest_pirate", 7);
            Assert.Equal(first.Items.Select(i => i.ID + i.Count), again.Items.Select(i => i.ID + i.Count));
        }
    }
}
