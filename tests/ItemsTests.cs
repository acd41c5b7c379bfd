/*
 * Drives inventory, equipment, item use, the mailbox and currency both through the inventory doll,
 * HUD and shop UI and directly through the shared-logic modules, then restarts to check what was
 * saved. Helpers find UI by hierarchy names. Press fakes pointer events on a slot, Cells keeps
 * only grid cells, and Doll completes the tutorial before opening the inventory with the player
 * doll. Mail flattens the mailbox into one string such as res_woodx10,res_grassx4, with a trailing
 * L for a lootbox, so one assert can compare a whole mailbox. EconomyTests reuses Cell for its
 * trader test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI.Inventory;
using SimpleUI.YesNoDialog;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J5, J6, J7, J10, J28: items, equipment, using items, the mailbox, coins and black marks.</summary>
    public class ItemsTests
    {
        // A press on a slot: the pointer goes down `times` times (twice quickly is a double click), then up.
        internal static void Press(IGameItemReciever slot, int times = 1)
        {
            // Uses the current EventSystem. Repeated downs before the single up count as the
            // double click that equips or moves an item.
            var e = new PointerEventData(EventSystem.current);
            for (var i = 0; i < times; i++)
                slot.GetTouchHandler().OnPointerDown(e);
            slot.GetTouchHandler().OnPointerUp(e);
        }

        private static Button Button(Component view, string path) => view.transform.Find(path).GetComponent<Button>();

        /// <summary>
        /// Only elements whose parent is named _content count, in the grid's order. Index 9 in the
        /// tests is the tenth pocket cell.
        /// </summary>
        private static List<InventoryElement> Cells(Component view, string grid = "_pocketInventory") =>
            view.transform.Find(grid).GetComponentsInChildren<InventoryElement>().Where(e => e.transform.parent.name == "_content").ToList();

        /// <summary>
        /// Returns the first non-empty cell holding that id and throws if none does.
        /// </summary>
        internal static InventoryElement Cell(Component view, string id) => Cells(view).First(c => !c.IsEmpty && c.Item.Id == id);

        private static EquipmentSlot Slot(Component view, EquipType type) =>
            view.GetComponentsInChildren<EquipmentSlot>().Single(s => s.GetEquipTypeOfSlot() == type);

        private static InventoryView Doll(SharedLogicCore sl)
        {
            sl.Get<TutorialModule>().SetStep(TutorialStep.Completed);
            var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            view.ShowWtihPlayerDoll();
            Engine.Frame();
            return view;
        }

        private static Transform Hud => SimpleUI.SimpleUI.Instance.Get<HUDView>().transform;

        // The shop's mail tab, as the HUD's Shop button and the tab's toggle open it.
        private static List<MailShopObject> MailRows()
        {
            Button(Hud, "Shop").onClick.Invoke();
            Engine.Frame();
            // Switches to the mail tab by turning on its toggle, found by path inside the shop.
            SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>().transform.Find("Contents/MailTab").GetComponent<Toggle>().isOn = true;
            Engine.Frame();
            return SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>().GetComponentsInChildren<MailShopObject>()
                .Where(r => r.transform.parent.name == "Content").ToList();
        }

        private static string Mail(SharedLogicCore sl) =>
            string.Join(",", sl.Get<MailStorageModule>().GetAllItems().Select(m => m.ItemId + "x" + m.Count.Value + (m.IsLootBox ? "L" : "")));

        [Fact]
        public void J5_TheInventorySplitsMovesDeletesAndTakesAllFromTheRaftChest()
        {
            var sl = Play.Start().SharedLogic;
            var inv = sl.Get<PlayerInventoryModule>();
            // Add returns how many items were taken, and all 5 fit.
            Assert.Equal(5, inv.Add("food_berries", 5));
            var view = Doll(sl);

            Press(Cell(view, "food_berries"));
            Button(view, "_separateButton").onClick.Invoke();
            // Splitting the 5 berries leaves 3 in cell 0 and puts 2 in cell 1.
            Assert.Equal(3, inv.GetAt(0).Count);
            Assert.Equal(2, inv.GetAt(1).Count);
            // Moves the two berries from cell 1 to the empty cell 9.
            Cells(view)[9].RecieveGameItem(Cells(view)[1]);
            Assert.True(inv.GetAt(1).IsEmpty());
            Assert.Equal(2, inv.GetAt(9).Count);
            Press(Cells(view)[9]);
            Button(view, "_deleteButton").onClick.Invoke();
            // Deleting asks first. Pressing Yes removes the 2, leaving 3.
            Play.Field<Button>(UnityEngine.Object.FindObjectOfType<YesNoDialog>(), "_yesButton").onClick.Invoke();
            Assert.Equal(3, inv.Count("food_berries"));

            // The raft chest is the container whose ID is 0, and storage calls take its IntID.
            var chest = sl.Get<FurnitureModule>().GetContainers().First(c => c.ID == 0).IntID;
            view.ShowWithOtherStorage(chest, "furniture_box_copper");
            Engine.Frame();
            Assert.Equal(8, Cells(view, "_otherInventory/_inventory").Count(c => !c.IsEmpty));
            // Take all moves the 8 stacks into the player's storage and closes the view.
            Button(view, "_otherInventory/_takeAllButton").onClick.Invoke();
            Engine.RunUntil(() => !view.gameObject.activeSelf, 60);
            Assert.False(view.gameObject.activeSelf);
            Assert.True(sl.Get<StoragesModule>().IsEmpty(chest));

            sl = Play.Restart().SharedLogic;
            inv = sl.Get<PlayerInventoryModule>();
            Assert.Equal(3, inv.Count("food_berries"));
            Assert.Equal(10, inv.Count("food_meat_fried"));
            // The pistol taken from the chest keeps its durability of 60.
            Assert.Equal(60, inv.GetAt(inv.GetIndexOf("firearm_handmade_pistol_iron")).Durability);
            Assert.True(sl.Get<StoragesModule>().IsEmpty(chest));
        }

        [Fact]
        public void J6_TheDollEquipsWeaponArmorBagAndFastSlotAndWornItemsBreak()
        {
            var sl = Play.Start().SharedLogic;
            Play.Island("HomeLocation");
            var inv = sl.Get<PlayerInventoryModule>();
            var equip = sl.Get<EquipmentModule>();
            foreach (var id in new[] { "weapon_machete_iron", "armor_shirt_copper", "food_meat_fried" })
                inv.Add(id, 1);
            var view = Doll(sl);
            // A double press on an inventory item equips it in the slot its type fits, and food
            // goes to the fast slot.
            Press(Cell(view, "weapon_machete_iron"), 2);
            Press(Cell(view, "armor_shirt_copper"), 2);
            Press(Cell(view, "food_meat_fried"), 2);
            // The bag is added straight to storage, yet after a frame it is equipped and opens 6
            // bag cells.
            inv.Add("bag_small", 1);
            Engine.Frame();

            Assert.Equal("weapon_machete_iron", Slot(view, EquipType.weapon).Item.Id);
            Assert.Equal("armor_shirt_copper", Slot(view, EquipType.shirt).Item.Id);
            Assert.Equal("food_meat_fried", Slot(view, EquipType.fastslot).Item.Id);
            Assert.Equal("bag_small", Slot(view, EquipType.bag).Item.Id);
            Assert.Equal(6, Cells(view, "_bugInventory").Count);
            Assert.Equal(20f, equip.GetAttackStat());
            Assert.Equal(4, equip.GetArmorStat());
            // Every equipped item has left the inventory.
            Assert.True(inv.GetAllElements().All(s => s.IsEmpty()));

            // One attack wears the weapon from 150 to 149.
            equip.ProccedAttack();
            sl.Get<PlayerStatsModule>().ProceedDamage(50);
            Assert.Equal(149, equip.GetInfo().GetEquip(EquipType.weapon).Durability);
            // The 50 damage also wore the shirt down to 110.
            Assert.Equal(110, equip.GetInfo().GetEquip(EquipType.shirt).Durability);

            // The HUD's fast slot shows the food; a tap eats it.
            Assert.Equal("1", Hud.Find("FastSlot/Count").GetComponent<TMPro.TextMeshProUGUI>().text);
            Button(Hud, "FastSlot").onClick.Invoke();
            Assert.True(equip.GetInfo().GetEquip(EquipType.fastslot).IsEmpty());
            // The fast slot's button is disabled while the slot is empty.
            Assert.False(Button(Hud, "FastSlot").enabled);
            // The shirt's drag ends on the emptied fast slot (the drop it runs): refused, the machete stays in hand.
            var shirt = Slot(view, EquipType.shirt);
            Play.Field<Action<ConcreteSharedLogic.src.Items.GameItem, IGameItemReciever, IGameItemReciever>>(shirt.GetTouchHandler(), "DragEndHitted")(shirt.Item, shirt, Slot(view, EquipType.fastslot));
            Assert.True(equip.GetInfo().GetEquip(EquipType.fastslot).IsEmpty());
            // Dragged onto the empty fast slot the machete leaves the hand, and the attack is bare-handed; then it goes back.
            Slot(view, EquipType.fastslot).RecieveGameItem(Slot(view, EquipType.weapon));
            // With no weapon in hand, the attack stat falls back to DefaultWeapon's damage.
            Assert.Equal(EquipmentModule.DefaultWeapon.Damage, equip.GetAttackStat());
            Slot(view, EquipType.weapon).RecieveGameItem(Slot(view, EquipType.fastslot));

            sl = Play.Restart().SharedLogic;
            Play.Island("HomeLocation");
            equip = sl.Get<EquipmentModule>();
            // The equipped bag still adds to the inventory's capacity after the restart.
            Assert.Equal(16, sl.Get<PlayerInventoryModule>().GetMaxCapacity());
            Assert.Equal(149, equip.GetInfo().GetEquip(EquipType.weapon).Durability);
            Assert.Equal(110, equip.GetInfo().GetEquip(EquipType.shirt).Durability);

            view = Doll(sl);
            // A double press on an equipped slot sends its item back to the inventory.
            Press(Slot(view, EquipType.shirt), 2);
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("armor_shirt_copper"));
            var broken = new List<string>();
            sl.EventManager.SubscribeTo<SomethingBrokenEvent>(e => broken.Add(e.ID));
            // Worn to 9 of 150, the weapon shows on the HUD: its ring 9/150 full, the body status warning; then it breaks.
            equip.ProceedInteract(140);
            Engine.Frame();
            Assert.Equal(9 / 150f, Hud.Find("MainWeapon/Circle").GetComponent<Image>().fillAmount);
            Assert.True(Hud.Find("BodyStatus/Images").gameObject.activeSelf);
            // The last 9 break the weapon. SomethingBrokenEvent carries its id, and the slot
            // empties.
            equip.ProceedInteract(9);
            Assert.Equal(new[] { "weapon_machete_iron" }, broken);
            Assert.Null(Slot(view, EquipType.weapon).Item);
        }

        [Fact]
        public void J7_UsingFoodWaterAndMedicineFeedsAndHeals()
        {
            var sl = Play.Start().SharedLogic;
            var stats = sl.Get<PlayerStatsModule>();
            var inv = sl.Get<PlayerInventoryModule>();
            // Hunger, thirst and health are lowered first so the food, water and bandage each have
            // room to raise them.
            stats.AddHunger(-50);
            stats.AddThirst(-50);
            stats.ProceedDamage(40);
            foreach (var id in new[] { "food_meat_fried", "food_water", "med_bandage", "res_wood" })
                inv.Add(id, 2);
            var view = Doll(sl);

            foreach (var id in new[] { "food_meat_fried", "food_water", "med_bandage" })
            {
                Press(Cell(view, id));
                // Each use consumes one of the two items of that kind.
                Button(view, "_useButton").onClick.Invoke();
            }

            Assert.Equal(80f, stats.GetHunger());
            Assert.Equal(90f, stats.GetThirst());
            Assert.Equal(90f, stats.GetHealth());
            Assert.Equal(1, inv.Count("food_water"));
            // Drinking water leaves an empty flask behind.
            Assert.Equal(1, inv.Count("res_empty_flask"));

            Press(Cell(view, "res_wood"));
            // Wood has no use. Its use button is disabled, and ItemsUsingModule throws
            // NotImplementedException without consuming any wood.
            Assert.False(Button(view, "_useButton").enabled);
            Assert.Throws<NotImplementedException>(() => sl.Get<ItemsUsingModule>().UseItem(0, inv.GetIndexOf("res_wood")));
            Assert.Equal(2, inv.Count("res_wood"));

            sl = Play.Restart().SharedLogic;
            // The raised stats and the spent items were saved.
            Assert.Equal(80f, sl.Get<PlayerStatsModule>().GetHunger());
            Assert.Equal(1, sl.Get<PlayerInventoryModule>().Count("med_bandage"));
        }

        [Fact]
        public void J10_TheMailboxReceivesItemsLootboxesCoinsAndMarksAndGivesItemsOut()
        {
            var sl = Play.Start().SharedLogic;
            Play.Island("HomeLocation");
            var inv = sl.Get<PlayerInventoryModule>();
            // The mailbox starts with 10 wood and 4 grass.
            Assert.Equal("res_woodx10,res_grassx4", Mail(sl));
            inv.Add("lootbox_wood", 2);
            // Using a lootbox from the inventory moves it into the mail as a lootbox entry, one
            // per use.
            sl.Get<ItemsUsingModule>().UseItem(0, inv.GetIndexOf("lootbox_wood"));
            sl.Get<ItemsUsingModule>().UseItem(0, inv.GetIndexOf("lootbox_wood"));
            var mail = sl.Get<MailStorageModule>();
            // Coins and marks added to the mail never show as rows. They go straight to the
            // balances: 30 + 20 = 50 coins and 1 + 2 = 3 marks.
            mail.AddItem("coins", 20, "test");
            mail.AddItem("blackMark", 2, "test");
            Assert.Equal("res_woodx10,res_grassx4,lootbox_woodx2L", Mail(sl));
            Assert.Equal(50, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(3, sl.Get<BlackMarkModule>().GetMarksAmount());
            // The HUD shop badge counts the mail rows.
            Assert.Equal("3", Hud.Find("Shop/Count").GetComponent<TMPro.TextMeshProUGUI>().text);

            var rows = MailRows();
            Assert.Equal(3, rows.Count);
            // The lootbox row shows an open button in place of the take button.
            Assert.False(rows[2].GetButton.gameObject.activeSelf);
            Assert.True(rows[2].transform.Find("_openButton").gameObject.activeSelf);
            // Taking row 0 moves the 10 wood into the inventory and lowers the badge to 2.
            rows[0].GetButton.onClick.Invoke();
            Assert.Equal(10, inv.Count("res_wood"));
            Assert.Equal("res_grassx4,lootbox_woodx2L", Mail(sl));
            Assert.Equal("2", Hud.Find("Shop/Count").GetComponent<TMPro.TextMeshProUGUI>().text);

            sl = Play.Restart().SharedLogic;
            Assert.Equal("res_grassx4,lootbox_woodx2L", Mail(sl));
            Assert.Equal(10, sl.Get<PlayerInventoryModule>().Count("res_wood"));
            Assert.Equal(50, sl.Get<MoneyModule>().GetMoneyAmount());
        }

        [Fact]
        public void J28_CoinsAndMarksAreEarnedSpentAndRefusedWhenShort()
        {
            var sl = Play.Start().SharedLogic;
            var money = sl.Get<MoneyModule>();
            var marks = sl.Get<BlackMarkModule>();
            var inv = sl.Get<PlayerInventoryModule>();
            inv.Add("coins", 5);
            inv.Add("blackMark", 1);
            // Each use of a coins item adds one coin, so 30 + 5 = 35. The single mark makes 1 + 1
            // = 2.
            for (var i = 0; i < 5; i++)
                sl.Get<ItemsUsingModule>().UseItem(0, inv.GetIndexOf("coins"));
            sl.Get<ItemsUsingModule>().UseItem(0, inv.GetIndexOf("blackMark"));
            Play.Island("HomeLocation");
            Assert.Equal("35", Hud.Find("Money/Count").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("2", Hud.Find("BlackMarks/Count").GetComponent<TMPro.TextMeshProUGUI>().text);

            Assert.True(money.SpendMoney(25));
            Assert.True(marks.SpendMarks(2));
            // Spending 11 with 10 left is refused, and as the next asserts show, the refusal opens
            // CoinsShopUI.
            Assert.False(money.SpendMoney(11));
            Assert.False(marks.SpendMarks(1));
            Engine.Frame();
            Assert.Equal("10", Hud.Find("Money/Count").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("0", Hud.Find("BlackMarks/Count").GetComponent<TMPro.TextMeshProUGUI>().text);
            var coinsShop = SimpleUI.SimpleUI.Instance.Get<CoinsShopUI>();
            Assert.True(coinsShop.gameObject.activeSelf);
            // The first non-empty text in the coins shop reports the current balance.
            Assert.Contains("You have 10 coins", coinsShop.GetComponentsInChildren<Text>().Select(t => t.text).First(t => t.Length > 0));
            // A level-up's notice waits under the window; its Close hides it, the HUD is on top and the notice shows.
            sl.Get<ExperienceModule>().AddXPByReason(120);
            for (var i = 0; i < 120; i++)
                Engine.Frame();
            Assert.Equal("New level!", UI.Notifications.Queue.Single().Text);
            Button(coinsShop, "Panel/Close").onClick.Invoke();
            Assert.False(coinsShop.gameObject.activeSelf);
            Assert.True(SimpleUI.SimpleUI.Instance.IsLastActiveSibling<HUDView>());
            Assert.True(Engine.RunUntil(() => UI.NotificationsManager.Instance.GetComponentsInChildren<SimpleUI.NotificationView>()
                .Any(v => v.IsShowing && Play.Field<Text>(v, "_label").text == "New level!"), 60));
            // Another refusal opens the coins shop again.
            Assert.False(money.SpendMoney(11));
            Assert.True(coinsShop.gameObject.activeSelf);

            sl = Play.Restart().SharedLogic;
            // The spent amounts were saved.
            Assert.Equal(10, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(0, sl.Get<BlackMarkModule>().GetMarksAmount());
        }

        [Fact]
        public void WhatDoesNotFitIsRefused()
        {
            var sl = Play.Start().SharedLogic;
            Play.Island("HomeLocation");
            var inv = sl.Get<PlayerInventoryModule>();
            var equip = sl.Get<EquipmentModule>();
            // All 9 hats fit, but only 50 of the 60 stone do, and after that not even 1 grass, so
            // the inventory is full.
            Assert.Equal(9, inv.Add("armor_hat_copper", 9));
            Assert.Equal(50, inv.Add("res_stone", 60));
            Assert.Equal(0, inv.Add("res_grass", 1));

            var view = Doll(sl);
            var hat = Cell(view, "armor_hat_copper");
            // Of these three slots, only the helm accepts a hat.
            Assert.False(Slot(view, EquipType.boots).CanRecieve(hat));
            Assert.False(Slot(view, EquipType.weapon).CanRecieve(hat));
            Assert.True(Slot(view, EquipType.helm).CanRecieve(hat));
            // The fast slot refuses a hat by throwing.
            Assert.ThrowsAny<Exception>(() => equip.EquipFastUsageSlot(0, hat.IndexOfStack));
            Press(hat);
            // In a full inventory neither stack can be split: the button is disabled and Separate
            // throws.
            Assert.False(Button(view, "_separateButton").enabled);
            Assert.Throws<ArgumentOutOfRangeException>(() => inv.Separate(hat.IndexOfStack));
            Press(Cell(view, "res_stone"));
            Assert.False(Button(view, "_separateButton").enabled);
            Assert.Throws<ArgumentOutOfRangeException>(() => inv.Separate(inv.GetIndexOf("res_stone")));
            Assert.Equal(50, inv.Count("res_stone"));

            // Mail that doesn't fit goes back into the mailbox.
            MailRows()[0].GetButton.onClick.Invoke();
            // The wood that did not fit went back into the mailbox, now after the grass.
            Assert.Equal("res_grassx4,res_woodx10", Mail(sl));
            // None of the presses equipped the hat.
            Assert.True(equip.GetInfo().GetEquip(EquipType.helm).IsEmpty());
        }
    }
}
