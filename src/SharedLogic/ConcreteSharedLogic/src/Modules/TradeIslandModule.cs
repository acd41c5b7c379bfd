/*
 * Runs a single trade on top of ItemsTradeModule. CreateNew picks a TradeConfig for the player's
 * level, registers it and rolls its rewards through DropModule. Once the trade reports completion,
 * GetReward mails the rewards as lootboxes and tears the trade down. State keeps only hashes: the
 * trade id hash, and item hash to count. A map from hash back to TradeId is rebuilt in
 * AfterSetState from all TradeConfig definitions. A LastTradeId of 0 means no trade is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using Newtonsoft.Json;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TradeIslandModuleState
    {
        [Key(0)]
        public int LastTradeIdHashName;
        [Key(1)]
        public int LastTradeId;
        [Key(2)]
        public Dictionary<int, int> Rewards;
    }
    
    public class TradeIslandModule : ModuleBase<TradeIslandModuleState>
    {
        /// <summary>
        /// Filled in AfterSetState; GetTradeId and GetReward need it to turn the stored hash back
        /// into a TradeId.
        /// </summary>
        Dictionary<int, string> _tradeHashes;
        
        public TradeIslandModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        { 
            
        }

        internal void CreateNew()
        { 
            // The previous trade is unregistered first, so it is not left registered when the new
            // one starts.
            SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);
            List<TradeConfig> allTrades = Definitions.GetAll<TradeConfig>();
            int currentLevel = SharedLogic.Get<ExperienceModule>().GetLvl();
            TradeConfig currlevelTrade = null;
            // The last config whose MinLevel to MaxLevel range contains the level wins; for
            // example, level 12 with ranges 1-10, 10-20 and 11-15 picks 11-15.
            foreach (var trade in allTrades)
            {
                if (trade.MaxLevel >= currentLevel && trade.MinLevel <= currentLevel)
                {
                    currlevelTrade = trade;
                }
            }

            // If the level is outside every range, the first config with the highest MaxLevel is
            // used. First throws when there are no configs at all.
            if (currlevelTrade == null)
            {
                currlevelTrade = allTrades
                    .First(k => k.MaxLevel == allTrades
                        .Max(c => c.MaxLevel));
            }
            
            State.LastTradeIdHashName = currlevelTrade.TradeId.ComputeHash();
            State.LastTradeId = SharedLogic.Get<ItemsTradeModule>().RegisterTrade(currlevelTrade.TradeId);

            var rew = SharedLogic.Get<DropModule>().GetDrop(currlevelTrade.RewardID);
            Dictionary<int, int> pair = new Dictionary<int, int>();
            // Rewards are keyed by item id hash, so two drop entries for the same item would make
            // Add throw.
            foreach (var r in rew.Items)
            {
                pair.Add(r.ID.ComputeHash(), r.Count);
            }

            State.Rewards = pair;
            
            Anal.AnalManager.TradeStarted(currlevelTrade.TradeId, SharedLogic.Get<ExperienceModule>().GetLvl(), SharedLogic.Get<ItemsTradeModule>().GetInfo(State.LastTradeId));
        }

        protected override void AfterSetState()
        {
            List<TradeConfig> allTrades = Definitions.GetAll<TradeConfig>();
            _tradeHashes = new Dictionary<int, string>();

            foreach (var trade in allTrades)
            {
                _tradeHashes.Add(trade.TradeId.ComputeHash(), trade.TradeId);
            }
        }

        public Dictionary<int, TradeIteInfo> GetInfo()
        {
            return SharedLogic.Get<ItemsTradeModule>().GetInfo(State.LastTradeId);
        }
        
        public KeyValuePair<int, int> FirstReward()
        {
            // An inactive trade gives the default pair (0, 0); an active trade with no rewards
            // would make First throw.
            if (!IsActive())
                return new KeyValuePair<int, int>();
            
            return State.Rewards.First();
        }

        public bool IsActive()
        {
            return State.LastTradeId != 0;
        }

        public string GetTradeId()
        {
            if (!IsActive())
                return null;

            return _tradeHashes[State.LastTradeIdHashName];
        }

        internal void AddItemsFromPlayerStorage(int stackIndex)
        {
            Debug.Log("adding");
            if (IsActive())
            {
                SharedLogic.Get<ItemsTradeModule>().AddItemsFromPlayerInvetory(State.LastTradeId, stackIndex);
            }
        }

        /// <summary>
        /// Returns an empty dictionary when there are no rewards; otherwise it returns item ids
        /// translated back through Definitions.ItemsHashMap.
        /// </summary>
        public Dictionary<string, int> GetCurrRewards()
        {
            Dictionary<string,int> res = new Dictionary<string, int>();
            if (State.Rewards != null && State.Rewards.Any())
            {
                foreach (var hashRew in State.Rewards)
                {
                    res.Add(Definitions.ItemsHashMap[hashRew.Key], hashRew.Value);
                }

                return res;
            }

            return res;
        }

        internal bool GetReward()
        {
            // Requires an active and completed trade; otherwise it returns false and changes
            // nothing.
            if (!IsActive() || !IsCompleted())
                return false;

            var currTradeKey = _tradeHashes[State.LastTradeIdHashName];
            
            Dictionary<string, int> rewards = new Dictionary<string, int>();
            
            foreach (var rew in State.Rewards)
            {
                // A reward that cannot be translated or added is logged and skipped, so the others
                // are still mailed.
                try
                {
                    rewards.Add(Definitions.ItemsHashMap[rew.Key], rew.Value);
                }
                catch (Exception)
                {
                    Debug.LogError("Can not add " + rew.Key);
                }
            }

            foreach (var rew in rewards)
            {
                SharedLogic.Get<MailStorageModule>().AddLootbox(rew.Key, rew.Value, "LootboxFromTrade", true, -1);
            }
            
            // Teardown after mailing: the registration is dropped, LastTradeId is reset so
            // IsActive turns false, the rewards are cleared and the trader islands are
            // deactivated.
            SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);
            State.LastTradeId = 0;
            State.Rewards = null;
            
            SharedLogic.Get<RandomIslandsGeneratorModule>().DeactivateTraderIslands();
            Anal.AnalManager.TradeEnded(currTradeKey, SharedLogic.Get<ExperienceModule>().GetLvl(), rewards);
            return true;
        }

        public bool IsCompleted()
        {
            return SharedLogic.Get<ItemsTradeModule>().IsCompleted(State.LastTradeId);
        }

        /// <summary>
        /// Unlike GetReward, this mails nothing and leaves Rewards and LastTradeIdHashName in
        /// place.
        /// </summary>
        public void ForceDisable()
        {
            if (IsActive())
            {
                SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.LastTradeId);
                State.LastTradeId = 0;
            }
        }
    }
}
