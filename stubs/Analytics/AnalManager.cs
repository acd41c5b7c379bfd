// Plain stand-in for the game's analytics service (Anal.AnalManager): nothing is sent anywhere; each
// event is logged with its name and arguments through Debug.Log.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Anal
{
    public static class AnalManager
    {
        public static bool Inited { get; private set; }

        public static void Init()
        {
            Inited = true;
            Log("Init");
        }

        public static void AdDeathFinished(int lvl, string scene) => Log("AdDeathFinished", lvl, scene);
        public static void AdShowForEnergy(int lvl) => Log("AdShowForEnergy", lvl);
        public static void AdShowFroShop(int lvl, string shopId) => Log("AdShowFroShop", lvl, shopId);
        public static void BlackMarkGet(string source, string inappId, int count, int marks, int lvl, string scene) => Log("BlackMarkGet", source, inappId, count, marks, lvl, scene);
        public static void BuildSiteComplete(string tradeName, int lvl, string scene) => Log("BuildSiteComplete", tradeName, lvl, scene);
        // tradeInfo is the trade's Dictionary<int, TradeIteInfo>, a type of the game's own.
        public static void BuildSiteUpdate(string tradeName, IDictionary tradeInfo, int lvl, string scene) => Log("BuildSiteUpdate", tradeName, tradeInfo, lvl, scene);
        public static void DayilyRewardGet(int rewardDay, Dictionary<string, int> rewardItems, int lvl) => Log("DayilyRewardGet", rewardDay, rewardItems, lvl);
        public static void InAppPurchase(string purchaseType, string purchaseId, int count, int price, string currency) => Log("InAppPurchase", purchaseType, purchaseId, count, price, currency);
        public static void LootboxGet(string source, string lootboxId, int counter, int countInMail) => Log("LootboxGet", source, lootboxId, counter, countInMail);
        public static void MailObjectAdded(string itemId, int count, string source, int lvl) => Log("MailObjectAdded", itemId, count, source, lvl);
        public static void MailObjectGet(string itemId, int taken, int left, int lvl) => Log("MailObjectGet", itemId, taken, left, lvl);
        public static void MobDie(int lvl, string scene, string mobId) => Log("MobDie", lvl, scene, mobId);
        public static void OnAutoHarvest(bool on, int lvl, string scene) => Log("OnAutoHarvest", on, lvl, scene);
        public static void OnBuild(string id, int lvl, string scene) => Log("OnBuild", id, lvl, scene);
        public static void OnCraft(string productId, int count, int lvl, string scene) => Log("OnCraft", productId, count, lvl, scene);
        public static void OnCraftOpen(int lvl, string scene) => Log("OnCraftOpen", lvl, scene);
        public static void OnEnterIsland(string scene, int lvl) => Log("OnEnterIsland", scene, lvl);
        public static void OnFastTravel(string from, string to, int energy, int currentEnergy) => Log("OnFastTravel", from, to, energy, currentEnergy);
        public static void OnFastTravelForAds(int energy, int currentEnergy) => Log("OnFastTravelForAds", energy, currentEnergy);
        public static void OnFastTravelForMoney(int energy, int currentEnergy) => Log("OnFastTravelForMoney", energy, currentEnergy);
        public static void OnGPClick() => Log("OnGPClick");
        public static void OnGraphChange(int value) => Log("OnGraphChange", value);
        public static void OnInteracted(string id, string itemId, int count, int lvl, string scene) => Log("OnInteracted", id, itemId, count, lvl, scene);
        public static void OnInventoryOpen(int lvl, string scene) => Log("OnInventoryOpen", lvl, scene);
        public static void OnLanguageChange(int value) => Log("OnLanguageChange", value);
        public static void OnOfferShow(string offerId, int lvl) => Log("OnOfferShow", offerId, lvl);
        public static void OnQuestDone(string questId, int lvl, string scene) => Log("OnQuestDone", questId, lvl, scene);
        public static void OnQuestOpen(int activeQuests, int lvl, string scene) => Log("OnQuestOpen", activeQuests, lvl, scene);
        public static void OnQuestTaken(string questId, int lvl, string scene) => Log("OnQuestTaken", questId, lvl, scene);
        public static void OnRemove(string id, int lvl, string scene) => Log("OnRemove", id, lvl, scene);
        public static void OnSensChange(int value) => Log("OnSensChange", value);
        public static void OnUpgrade(string id, int lvl, string scene) => Log("OnUpgrade", id, lvl, scene);
        public static void PlayerDied(int lvl, string mobId, string scene) => Log("PlayerDied", lvl, mobId, scene);
        public static void PushLvlUp(int lvl, long money) => Log("PushLvlUp", lvl, money);
        public static void TokenInfo(string token) => Log("TokenInfo", token);
        public static void TradeEnded(string tradeId, int lvl, Dictionary<string, int> rewards) => Log("TradeEnded", tradeId, lvl, rewards);
        // tradeInfo is the trade's Dictionary<int, TradeIteInfo>, a type of the game's own.
        public static void TradeStarted(string tradeId, int lvl, IDictionary tradeInfo) => Log("TradeStarted", tradeId, lvl, tradeInfo);

        private static void Log(string eventName, params object[] args)
        {
            Debug.Log("AnalManager." + eventName + "(" + string.Join(", ", args.Select(Format)) + ")");
        }

        private static string Format(object arg)
        {
            if (arg == null)
            {
                return "null";
            }
            var dictionary = arg as IDictionary;
            if (dictionary != null)
            {
                return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dictionary[k]))) + "}";
            }
            return arg is string ? "\"" + arg + "\"" : arg.ToString();
        }
    }
}
