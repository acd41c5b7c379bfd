/*
 * Keeps trades as integer ids, each mapping item hashes to needed and added counts. RegisterTrade
 * builds a trade from a drop's item list under the lowest free id. Items are then filled in from a
 * player inventory stack, or from mail storage for quest items only. CompleteTrade removes a trade
 * once every entry is filled and pushes complete and change events. All of this shares the Trades
 * dictionary created in MakeDefaultStateProtected.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
namespace ConcreteSharedLogic.src.Modules
{
    public class ItemsTradeModule : ModuleBase<TradeStateModule>
    {
        public ItemsTradeModule(SharedLogicCore sharedLogic)
        : base(sharedLogic) { }

        /// <summary>
        /// Returns null for an unregistered id.
        /// </summary>
        public Dictionary<int, TradeIteInfo> GetInfo(int tradeId)
        {
            if (State.Trades.ContainsKey(tradeId))
            {
                return State.Trades[tradeId];
            }
            return null;
        }

        internal bool Exist(int tradeId)
        {
            return State.Trades.ContainsKey(tradeId);
        }
        /// <summary>
        /// Check by index of trade transaction is completed
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        internal bool IsCompleted(int tradeId)
        {
            // A trade with no entries counts as completed; an unregistered id makes the indexer
            // throw KeyNotFoundException.
            foreach (var b in State.Trades[tradeId])
            {
                if (b.Value.Added < b.Value.Needed) return false;
            }
            return true;
        }

        /// <summary>
        /// Автоматически обменять из инвнетаря почты
        /// </summary>
        internal void AutoAddItemsFromMailStorage(int tradeId)
        {
            //3 Если было изъято мало - докидываем из хранилища почты
            var mailStorageModule = SharedLogic.Get<MailStorageModule>();
            // Needs a registered id, since GetInfo returns null otherwise.
            var info = GetInfo(tradeId);

            foreach (var keyValuePair in info)
            {
                //Если нам вообще нужны эти предметы с почты
                var needToTrade = keyValuePair.Value.Needed - keyValuePair.Value.Added;
                   
                if(needToTrade > 0)
                {
                    // Keys are item hashes, so ItemsHashMap turns each one back into an item id
                    // before the definition lookup.
                    var itemDef = Definitions.Get<GameItem>(Definitions.ItemsHashMap[keyValuePair.Key]);
        
                    //При обмене с почты берём только квесты
                    if (itemDef is QuestItemDef)
                    {
                        var id = itemDef.Id;
                        var mailStorageHas = mailStorageModule.GetItemCountByID(itemDef.Id);
                        
                        if (mailStorageHas > 0)
                        {
                            // Takes the smaller of stock and shortfall: with Needed 5 and Added 2,
                            // a mail stock of 10 gives 3, and a stock of 1 gives 1.
                            var storageGivedCount = mailStorageHas <= needToTrade ?  mailStorageHas : needToTrade;
                            mailStorageModule.RemoveItem(id, storageGivedCount);
                            // Added never passes Needed, which is itself a byte, so the cast
                            // cannot overflow.
                            info[keyValuePair.Key].Added += (byte)storageGivedCount;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves items one at a time from the inventory stack into the trade entry for the same
        /// item hash.
        /// </summary>
        internal void AddItemsFromPlayerInvetory(int tradeId, int stackIndex)
        {
            PlayerInventoryModule playerInvetory = SharedLogic.Get<PlayerInventoryModule>();
            var gameItem = playerInvetory.GetAt(stackIndex);
            
            // Step 1 найти соответствующий ItemHash
            var info = State.Trades[tradeId];
            // Zero means the stack's item is not part of this trade, and nothing is moved.
            int saveCurrentStackItemHash = 0;
            foreach (var entry in info)
            {
                if (entry.Key == gameItem.ItemHash)
                {
                    saveCurrentStackItemHash = entry.Key;
                    break;
                }
            }

            if (saveCurrentStackItemHash != 0)
            {
                // Step 2 Добавить из gameItem
                while (gameItem.Count > 0 && info[saveCurrentStackItemHash].Added < info[saveCurrentStackItemHash].Needed)
                {
                    playerInvetory.RemoveOneAt(stackIndex);
                    info[saveCurrentStackItemHash].Added++;
                }

                
                // Pushed whenever the item matched, even if nothing was moved.
                this.SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent { TradeID = tradeId });
            }
        }

        /// <summary>
        /// Для одного левел апа - компилим трейд 
        /// </summary>
        internal int RegisterTrade(string dropId)
        {
            // Scans from 1 for the lowest unused id, so ids freed by removal are reused and 0 is
            // never handed out.
            for (int indx = 1; indx < int.MaxValue; ++indx)
            {
                if (State.Trades.ContainsKey(indx) == false)
                {
                    var drop = SharedLogic.Get<DropModule>().GetDrop(dropId);
                    // Create new dictionary of loot
                    State.Trades.Add(indx, new Dictionary<int, TradeIteInfo>());
                    foreach (var lootInfo in drop.Items)
                    {
                        // Needed is cast to byte, so counts over 255 wrap. A drop that lists the
                        // same item twice makes Add throw after the new trade is already stored.
                        State.Trades[indx].Add(lootInfo.ID.ComputeHash(), new TradeIteInfo { Needed = (byte)lootInfo.Count, Added = 0 });
                    }
                    return indx;
                }
            }
            // Reached only when every id from 1 to int.MaxValue - 1 is taken.
            throw new System.OverflowException(nameof(State.Trades));
        }

        /// <summary>
        /// Note: check for complete state and call CompleteTrade
        /// </summary>
        [System.Obsolete("Subsrcibe to complete event")]
        internal void UnRegisterTrade(int tradeId)
        {
            // Removes the trade without checking completion and pushes only the change event.
            UnRegisterTradeData(tradeId);
        }
        
        private void UnRegisterTradeData(int tradeIndx)
        {
            // An unknown id is ignored, and no event is raised.
            if (State.Trades.ContainsKey(tradeIndx))
            {
                State.Trades.Remove(tradeIndx);
                this.SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent { TradeID = tradeIndx });
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TradeStateModule();
            State.Trades = new Dictionary<int, Dictionary<int, TradeIteInfo>>();
        }

        internal bool CompleteTrade(int tradeIndx)
        {
            // An incomplete trade stays registered and false is returned.
            if (!IsCompleted(tradeIndx)) return false;
            
            // This removal already pushes a change event, so the events come in this order:
            // change, complete, change.
            UnRegisterTradeData(tradeIndx);

            SharedLogic.EventManager.PushEvent(new ItemsTradeCompleteEvent {IndxOfTrade = tradeIndx});
            SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent {TradeID = tradeIndx});

            return true;
        }
    }
}
