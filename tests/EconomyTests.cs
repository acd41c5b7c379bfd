/*
 * Drives the shop, special offers, trader islands, store and rewarded ads through their UI and
 * shared-logic modules, checking balances, mail and module state, then checking them again after
 * Play.Restart to show they were saved. Helpers read private fields by name: Click invokes a
 * button field's onClick and then advances one frame, while Tile and Card find tiles inside the
 * shop's ShopContents. Read together with the mail tests, these asserts put the starting balances
 * at 30 coins and 1 black mark, with 10 wood and 4 grass already in the mailbox. Most worked
 * numbers below start from those values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SimpleUI.Inventory;
using Store;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using ShopType = ShopManagerUI.ShopType;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>Shop, special offers, trader islands, store and ads (J29–J32).</summary>
    public class EconomyTests
    {
        private static void Click(object owner, string button)
        {
            // The frame after the invoke gives the UI one update to react before the caller
            // asserts on it.
            Field<Button>(owner, button).onClick.Invoke();
            Engine.Frame();
        }

        /// <summary>
        /// Read anew on each use, so it follows whichever ShopManagerUI SimpleUI holds at that
        /// moment, including after a restart.
        /// </summary>
        private static ShopManagerUI Shop => SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>();

        /// <summary>A tab's tile in ShopOrder (the tab shows its enabled rows of Def/Export.json in that order).</summary>
        private static T Tile<T>(ShopType tab, int index) where T : Component
        {
            // Passing true also counts inactive tiles, so the index stays tied to the tab's order
            // even while the tab is hidden. An index past the end throws.
            return Field<ShopContents>(Shop, "_shopContents").GetShopContent(tab).GetComponentsInChildren<T>(true)[index];
        }

        private static ShopContentObject Card(string id)
        {
            // Searches only the Best tab and matches on each card's current resource id.
            // FirstOrDefault returns null when no card carries the id, and J30 relies on that to
            // see an expired offer disappear.
            return Field<ShopContents>(Shop, "_shopContents").GetShopContent(ShopType.Best).GetComponentsInChildren<ShopContentObject>(true)
                .FirstOrDefault(c => Field<ShopResource>(c, "_currentResource").id == id);
        }

        private static int Mail(SharedLogicCore logic, string id)
        {
            // Counts an item id in the mailbox, where these tests' shop, trader and gift rewards
            // arrive instead of the inventory.
            return logic.Get<MailStorageModule>().GetItemCountByID(id);
        }

        [Fact]
        public void J29_TheShopSellsCoinsMarksResourcesExperienceAndLootboxesForAdsAndCoins()
        {
            var logic = Play.Start().SharedLogic;
            logic.Get<TutorialModule>().SetStep(TutorialStep.Completed);                 // the HUD's add-money button shows after it
            // Entering the home island brings up the HUD whose shop and money buttons are clicked
            // next.
            Play.Island("HomeLocation");
            var hud = SimpleUI.SimpleUI.Instance.Get<UI.PlayerControls.HUDView>();
            var moneyShower = hud.GetComponentInChildren<SimpleUI.Money.MoneyShower>();
            Click(hud.GetComponentInChildren<SimpleUI.ShopButton>(), "_button");
            Assert.True(Shop.gameObject.activeInHierarchy);
            Assert.True(Field<Button>(moneyShower, "_addMoney").gameObject.activeInHierarchy);
            // The money shower's add-money button opens the shop at its Gold tab, which the next
            // assert checks.
            Click(moneyShower, "_addMoney");
            Assert.True(Field<ShopContents>(Shop, "_shopContents").GetShopContent(ShopType.Gold).gameObject.activeInHierarchy);

            Click(Tile<GoldContentObject>(ShopType.Gold, 0), "_button");                 // ShopCoins50: an ad
            // The ad reward lifts the starting 30 coins to 80.
            Assert.Equal(80, logic.Get<MoneyModule>().GetMoneyAmount());
            Click(Tile<BlackMarkContentObject>(ShopType.BlackMark, 1), "_button");       // ShopBlackMark3: 25 coins
            Assert.Equal(55, logic.Get<MoneyModule>().GetMoneyAmount());
            // The 1 starting mark plus the 3 bought makes 4.
            Assert.Equal(4, logic.Get<BlackMarkModule>().GetMarksAmount());
            Click(Tile<ShopResourceItem>(ShopType.Resources, 0), "_button");             // ShopResWood: 5 coins
            Assert.Equal(50, logic.Get<MoneyModule>().GetMoneyAmount());
            // The bought wood goes to the mailbox, not the inventory, so its 10 starting wood rise
            // to 30.
            Assert.Equal(30, Mail(logic, "res_wood"));
            Click(Tile<ExpContentObject>(ShopType.Exp, 0), "_button");                   // ShopExp2000: an ad
            Assert.Equal(2000, logic.Get<ExperienceModule>().GetXP());
            // The ad card opens the lootbox buy window, and confirming it mails one wooden lootbox
            // flagged as a lootbox.
            Click(Card("ShopLootboxWoodAd"), "_watchAdButton");
            Click(Shop.LootboxBuyWindowUI, "_button");
            Assert.Equal(1, Mail(logic, "lootbox_wood"));
            Assert.True(logic.Get<MailStorageModule>().GetAllItems().Single(m => m.ItemId == "lootbox_wood").IsLootBox);
            // The store pack opens LootboxShopUI: a card's tap closes it and the buy window (the store leaves it unpaid).
            Click(Card("ShopLootboxWood"), "_buyButton");
            Click(Shop.LootboxBuyWindowUI, "_button");
            var lootboxes = SimpleUI.SimpleUI.Instance.Get<LootboxShopUI>();
            Assert.True(lootboxes.gameObject.activeSelf);
            Click(lootboxes.GetComponentsInChildren<LootBoxObject>()[0], "_buyButton");
            // Both windows close over later frames, so this polls for up to 90 of them.
            Assert.True(Engine.RunUntil(() => !lootboxes.gameObject.activeSelf && !Shop.LootboxBuyWindowUI.gameObject.activeSelf, 90));
            Click(Card("ShopAppChest"), "_watchAdButton");
            var buyWindow = Field<BuyWindowUIBase>(Shop, "_buyWindowUI");
            // Closing the buy window without confirming charges nothing, as the balances after the
            // restart bear out.
            Click(buyWindow, "_closeButton");
            Assert.True(Engine.RunUntil(() => !buyWindow.gameObject.activeSelf, 90));
            Click(Shop, "_closeButton");
            // After the shop closes, the HUD must be the topmost active window.
            Assert.True(SimpleUI.SimpleUI.Instance.IsLastActiveSibling<UI.PlayerControls.HUDView>());

            // Restart reloads the saved state, and every balance and mail count set above must
            // have survived it.
            logic = Play.Restart().SharedLogic;
            Assert.Equal(50, logic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(4, logic.Get<BlackMarkModule>().GetMarksAmount());
            Assert.Equal(2000, logic.Get<ExperienceModule>().GetXP());
            Assert.Equal(30, Mail(logic, "res_wood"));
            Assert.Equal(1, Mail(logic, "lootbox_wood"));
        }

        [Fact]
        public void J29_APurchaseShortOfCoinsIsRefusedAndAnAdTileWaitsOutItsCooldown()
        {
            var logic = Play.Start().SharedLogic;
            SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            // One frame lets the shop build its tabs before any tile is read.
            Engine.Frame();
            Click(Tile<BlackMarkContentObject>(ShopType.BlackMark, 3), "_button");       // ShopBlackMark10: 59 coins of 30
            // The refusal opens CoinsShopUI, which the shop's Close leaves; its own Close leaves SimpleUI with nothing open.
            var coinsShop = SimpleUI.SimpleUI.Instance.Get<CoinsShopUI>();
            Click(Shop, "_closeButton");
            // 240 frames give any close transition time to finish, so the next assert shows the
            // coins shop really stayed open.
            for (var i = 0; i < 240; i++)
                Engine.Frame();
            Assert.True(coinsShop.gameObject.activeSelf);
            // Its Close is reached by its path in the hierarchy rather than through a named field.
            coinsShop.transform.Find("Panel/Close").GetComponent<Button>().onClick.Invoke();
            Assert.False(SimpleUI.SimpleUI.Instance.IsActiveAny());
            SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            Click(Tile<ShopResourceItem>(ShopType.Resources, 3), "_button");             // ShopResMedkit: 15 coins
            Click(Tile<ShopResourceItem>(ShopType.Resources, 3), "_button");
            // Two medkit purchases at 15 coins each take the 30 down to 0.
            Assert.Equal(0, logic.Get<MoneyModule>().GetMoneyAmount());
            // The marks stay at the starting 1, so these tiles cost coins only.
            Assert.Equal(1, logic.Get<BlackMarkModule>().GetMarksAmount());
            Click(Tile<ShopResourceItem>(ShopType.Resources, 3), "_button");
            // Only the two paid purchases reached the mail, 3 medkits each; the third click was
            // refused.
            Assert.Equal(6, Mail(logic, "med_medkit"));
            Assert.True(coinsShop.gameObject.activeSelf);                                // the next refusal opens it again

            Shop.ShowContent(ShopType.Best);
            Click(Card("ShopAppChest"), "_watchAdButton");
            Click(Field<BuyWindowUIBase>(Shop, "_buyWindowUI"), "_button");                // 1 coin of 0
            // The purchase was refused at 0 coins, so the wood in the mail stays at its starting
            // 10.
            Assert.Equal(10, Mail(logic, "res_wood"));
            logic.Get<MoneyModule>().AddMoney(1);
            Click(Card("ShopAppChest"), "_watchAdButton");
            Click(Field<BuyWindowUIBase>(Shop, "_buyWindowUI"), "_button");
            Assert.Equal(0, logic.Get<MoneyModule>().GetMoneyAmount());
            // The definition supplies the chest's RefreshTimer and is the key that ShopModule's
            // timer queries take.
            var chest = Definitions.GetAll<ShopResource>().Single(r => r.id == "ShopAppChest");
            Assert.True(Mail(logic, "res_wood") > 10);
            // A fresh purchase leaves close to the full 3600 seconds on the timer; the range
            // allows for time spent in between.
            Assert.InRange(logic.Get<ShopModule>().GetTimeLeft(chest), 3590, 3600);
            Engine.Frame();
            // While the chest cools down, its card hides the watch-ad button.
            Assert.False(Field<Button>(Card("ShopAppChest"), "_watchAdButton").gameObject.activeSelf);

            logic = Play.Restart().SharedLogic;
            // The cooldown is saved and still applies after the restart.
            Assert.False(logic.Get<ShopModule>().IsAvailable(chest));
            // ShopModule's state keys each element by the ComputeHash of its string id, so the
            // entry is found by hashing "ShopAppChest".
            var element = Field<AllShopElements>(logic.Get<ShopModule>(), "State").AllElements.Single(e => e.Id == "ShopAppChest".ComputeHash());
            // The 1000L multiplier turns RefreshTimer's seconds into StartRefresh's milliseconds.
            // Moving the start back by one full period makes the chest available at once.
            element.StartRefresh -= chest.RefreshTimer * 1000L;
            Assert.True(logic.Get<ShopModule>().IsAvailable(chest));
            SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            Shop.ShowContent(ShopType.Best);
            Engine.Frame();
            Assert.True(Field<Button>(Card("ShopAppChest"), "_watchAdButton").gameObject.activeSelf);
        }

        [Fact]
        public void J30_ASpecialOfferStartsOnItsConditionsIsShownAndExpires()
        {
            var logic = Play.Start().SharedLogic;
            // The manager is spawned from its Resources prefab. SetSpecialOffers reports whether
            // it set up an offer.
            var manager = ((GameObject)Object.Instantiate(Resources.Load("SpecialOfferManager"))).GetComponent<SpecialOfferManager>();
            Assert.False(manager.SetSpecialOffers());                                    // level 1: the starter pack wants level 2
            Assert.Empty(logic.Get<SpecialOfferModule>().GetActveOffersIds());
            // 100 experience raises the player to level 2, which meets the starter pack's
            // condition.
            logic.Get<ExperienceModule>().AddExp(100);
            Assert.True(manager.SetSpecialOffers());

            logic = Play.Restart().SharedLogic;
            var offers = logic.Get<SpecialOfferModule>();
            // The started offer was saved and is still active after the restart.
            Assert.Equal(new[] { "SpecialOfferStarterPack" }, offers.GetActveOffersIds());
            SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            Engine.Frame();
            Assert.NotNull(Card("SpecialOfferStarterPack"));
            // Showing the card in the shop counts once as an OfferShow.
            Assert.Equal(1, logic.Get<StatisticModule>().GetStatisticCount(ActionType.OfferShow, "SpecialOfferStarterPack"));

            offers.GetOffer("SpecialOfferStarterPack").StartTime -= 86400 * 1000L;       // its Timer runs out
            Assert.Empty(offers.GetActveOffersIds());
            // UpdateShop rebuilds the tabs, so the expired card is removed.
            Shop.UpdateShop();
            Engine.Frame();
            Assert.Null(Card("SpecialOfferStarterPack"));
            manager = ((GameObject)Object.Instantiate(Resources.Load("SpecialOfferManager"))).GetComponent<SpecialOfferManager>();
            Assert.False(manager.SetSpecialOffers());                                    // its CooldownTimer holds it back

            // What a paid purchase runs: the offer is bought out, stops, and its condition keeps it off.
            offers.StartOffer("SpecialOfferStarterPack");
            offers.FirstShowOffer("SpecialOfferStarterPack");
            // StartOffer, FirstShowOffer and BuyOffer run in the same order a purchase runs them,
            // and they leave the offer inactive.
            offers.BuyOffer("SpecialOfferStarterPack");
            logic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, "SpecialOfferStarterPack", 1);
            Assert.False(offers.IsOfferActive("SpecialOfferStarterPack"));
            // This moves the start back 4 days, past the 1-day timer and a further 3 days, and the
            // offer still does not return. In the next test the same shift without a purchase does
            // bring it back.
            offers.GetOffer("SpecialOfferStarterPack").StartTime -= (86400 + 259200) * 1000L;
            Assert.False(manager.SetSpecialOffers());
        }

        [Fact]
        public void J30_TheOffersBadgeShowsItAndAnOfferThatRanOutWhileTheGameWasClosedComesBackAfterItsCooldown()
        {
            var logic = Play.Start().SharedLogic;
            logic.Get<ExperienceModule>().AddExp(100);
            var manager = ((GameObject)Object.Instantiate(Resources.Load("SpecialOfferManager"))).GetComponent<SpecialOfferManager>();
            Assert.True(manager.SetSpecialOffers());                                     // its first show opens SpecialOfferUI
            Assert.True(logic.Get<SpecialOfferModule>().GetOffer("SpecialOfferStarterPack").IsOfferShowed);
            // Tapping the HUD badge shows the offer again, which makes a second OfferShow.
            Click(manager.GetComponentInChildren<SpecialOfferItemHUD>(), "_specialOfferButton");
            Assert.Equal(2, logic.Get<StatisticModule>().GetStatisticCount(ActionType.OfferShow, "SpecialOfferStarterPack"));
            Click(SimpleUI.SimpleUI.Instance.Get<SpecialOfferUI>(), "_closeButton");
            // Once SpecialOfferUI closes, nothing in SimpleUI stays open.
            Assert.True(Engine.RunUntil(() => !SimpleUI.SimpleUI.Instance.IsActiveAny(), 90));

            // The shift of 345600 seconds before the restart acts as if the game had been closed
            // for four days, past the 1-day timer and the 3 days after it.
            logic.Get<SpecialOfferModule>().GetOffer("SpecialOfferStarterPack").StartTime -= (86400 + 259200) * 1000L;
            logic = Play.Restart().SharedLogic;
            manager = ((GameObject)Object.Instantiate(Resources.Load("SpecialOfferManager"))).GetComponent<SpecialOfferManager>();
            // The new session's manager starts the offer again and puts its badge on the HUD.
            Assert.True(manager.SetSpecialOffers());
            Assert.Equal(new[] { "SpecialOfferStarterPack" }, logic.Get<SpecialOfferModule>().GetActveOffersIds());
            Assert.NotNull(manager.GetComponentInChildren<SpecialOfferItemHUD>());
        }

        private static void Trader()
        {
            Play.Island("TraderIsland");
            // A bare TraderInteraction run with null opens the inventory's trading view on the
            // trader island.
            new GameObject("Trader", typeof(TraderInteraction)).GetComponent<TraderInteraction>().Run(null);
            Engine.Frame();
        }

        private static void LeaveIsland()
        {
            SceneLoader.Load("globalMap_1");
            // Waits up to 3000 frames for the scene switch, so the next restart begins from the
            // global map.
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "globalMap_1", 3000));
        }

        [Fact]
        public void J31_ATraderIslandTakesTheItemsItAsksForAndMailsItsLootbox()
        {
            var logic = Play.Start().SharedLogic;
            // Makes the trader the current random island for 3600 seconds, so the trade module
            // offers trade_level_1.
            logic.Get<RandomIslandsGeneratorModule>().SetIsland("region1_trader");
            logic.Get<RandomIslandsGeneratorModule>().StartRandomIsland("region1_trader", 3600, 0);
            Assert.Equal("trade_level_1", logic.Get<TradeIslandModule>().GetTradeId());
            Trader();
            var inventory = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
            var trading = Field<TradingView>(inventory, "_tradingView");
            Assert.True(trading.gameObject.activeInHierarchy);
            var player = logic.Get<PlayerInventoryModule>();
            player.Add("res_plank", 10);
            player.Add("res_ingot_copper", 2);
            foreach (var id in new[] { "res_plank", "res_ingot_copper" })
            {
                var element = ItemsTests.Cell(inventory, id);
                // A double click on each stack hands all of it to the trade.
                inventory.ProccedDoubleClick(element, element.Item);
            }
            Click(trading, "_completeButton");                                          // one ingot short
            Assert.True(logic.Get<TradeIslandModule>().IsActive());
            Assert.Equal(0, Mail(logic, "lootbox_wood"));
            // The planks stay with the trade even though it did not complete.
            Assert.Equal(0, player.Count("res_plank"));
            LeaveIsland();

            logic = Play.Restart().SharedLogic;
            // The handed-over amounts, 10 planks and 2 ingots, were saved with the trade.
            Assert.Equal(new[] { 10, 2 }, logic.Get<TradeIslandModule>().GetInfo().Values.Select(i => (int)i.Added));
            logic.Get<PlayerInventoryModule>().Add("res_ingot_copper", 1);
            Trader();
            // AddItemsFromPlayerStorage takes a stack index in the player's storage, not an item
            // id.
            var stack = logic.Get<StoragesModule>().GetAllElements(PlayerInventoryModule.PlayerInventoryId).FindIndex(s => s.ItemId == "res_ingot_copper");
            logic.Get<TradeIslandModule>().AddItemsFromPlayerStorage(stack);
            Click(Field<TradingView>(SimpleUI.SimpleUI.Instance.Get<InventoryView>(), "_tradingView"), "_completeButton");
            // The third ingot completes the trade and ends it. Its lootbox shows up in the mail
            // after the next restart.
            Assert.False(logic.Get<TradeIslandModule>().IsActive());
            LeaveIsland();

            logic = Play.Restart().SharedLogic;
            Assert.Equal(1, Mail(logic, "lootbox_wood"));
            Assert.True(logic.Get<MailStorageModule>().GetAllItems().Single(m => m.ItemId == "lootbox_wood").IsLootBox);
        }

        [Fact]
        public void J32_TheStoreRefusesUnpaidPurchasesAndGrantsNothing()
        {
            var logic = Play.Start().SharedLogic;
            var store = SingletonMonoBehaviour<StoreManager>.Instance;
            // The store must be initialized with its products before anything is bought.
            Assert.True(store.IsInitialized);
            Assert.NotNull(store.StoreController.products.WithID("raft.shoplootboxwood"));
            var failed = new List<string>();
            var completed = 0;
            SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            Engine.Frame();
            // Hooked before the first purchase so that every failed product id is recorded in
            // order.
            store.onPurchaseFailed = failed.Add;

            Click(Card("ShopLootboxWood"), "_buyButton");
            Click(Shop.LootboxBuyWindowUI, "_button");
            var card = SimpleUI.SimpleUI.Instance.Get<LootboxShopUI>().GetComponentsInChildren<LootBoxObject>().Single();
            // The pack's counter shows one lootbox on offer.
            Assert.Equal("1", Field<Text>(card, "_counter").text);
            Click(card, "_buyButton");
            // Subscribed only after the lootbox attempt, so completed counts just the later
            // purchases.
            store.OnPurchaseComplete += () => completed++;
            UnityPurchasing.TestApproveNextPurchase(true);                              // paid, but no receipt verifies
            // Bought by product id straight through the store, with no shop UI involved.
            store.Purchase("raft.shopappchest");
            Engine.Frame();
            logic.Get<SpecialOfferModule>().StartOffer("SpecialOfferStarterPack");
            var offerUI = SimpleUI.SimpleUI.Instance.GetOrCreate<SpecialOfferUI>();
            // The offer must be started before its UI can show it. The buy button there goes to
            // the store.
            offerUI.Show("SpecialOfferStarterPack");
            Click(offerUI, "_buyButton");

            // Only the lootbox pack and the starter pack report failure. The approved app chest
            // purchase appears in neither list.
            Assert.Equal(new[] { "raft.shoplootboxwood", "raft.specialofferstarterpack" }, failed);
            Assert.Equal(0, completed);
            Assert.Equal(0, Mail(logic, "lootbox_wood"));
            Assert.Equal(0, Mail(logic, "coins"));
            // With the purchase failed, the offer stays active and is not bought out.
            Assert.True(logic.Get<SpecialOfferModule>().IsOfferActive("SpecialOfferStarterPack"));
        }

        [Fact]
        public void J32_RewardedAdsGoThroughAdsManagerAndTheProStartGiftIsGivenOnce()
        {
            var logic = Play.Start().SharedLogic;
            // A coin rewarded ad through AdsManager adds 5 to the starting 30.
            AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Coin, "coins");
            Assert.Equal(35, logic.Get<MoneyModule>().GetMoneyAmount());

            Assert.True(logic.Get<ProVersionModule>().GetStartGift());                   // the starter pack: 200 coins, a bag, an axe
            Assert.False(logic.Get<ProVersionModule>().GetStartGift());
            // 35 plus the gift's 200 coins makes 235, and the bag goes to the mail.
            Assert.Equal(235, logic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(1, Mail(logic, "bag_small"));
            logic = Play.Restart().SharedLogic;
            // The record that the gift was given is saved, so a second claim after restart is also
            // refused.
            Assert.False(logic.Get<ProVersionModule>().GetStartGift());
            Assert.Equal(235, logic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(1, Mail(logic, "bag_small"));
        }
    }
}
