/*
 * Tracks broken fabriques that are repaired by finishing a trade. RegisterBrokenFabrique finds the
 * PreBuilds row whose ProductID matches the fabrique name, registers a trade for its DropID with
 * ItemsTradeModule, and records the pairing in both directions. When an ItemsTradeCompleteEvent
 * arrives for a recorded trade, both entries are removed and FabriquesModule sets the fabrique
 * back to normal. The event subscription is made in AfterSetState.
 */
using System;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using JM.LinqFaster;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    internal class BrokenFabriquesModule : ModuleBase<BrokenFabriquesState>
    {
        
        public BrokenFabriquesModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        internal void RegisterBrokenFabrique(int fabriqueId , string fabriqueNameId)
        {
            // Each fabrique id may hold only one open contract at a time.
            if(State.Contracts.ContainsKey(fabriqueId))
            {
                throw new ArgumentOutOfRangeException("fabriqueId already registered");
            }

            var preBuild = LinqFaster.FirstF(Definitions.GetAll<PreBuilds>(), c => c.ProductID == fabriqueNameId);
            int tradeId = SharedLogic.Get<ItemsTradeModule>().RegisterTrade(preBuild.DropID);
            State.Contracts.Add(fabriqueId , tradeId);
            State.ReversedContracts.Add(tradeId , fabriqueId);
        }

        private void TradeCompleteHandler(ItemsTradeCompleteEvent itemsTradeCompleteEvent)
        {
            // Completed trades that were not registered here are ignored.
            if (State.ReversedContracts.ContainsKey(itemsTradeCompleteEvent.IndxOfTrade))
            {
                int contractId = State.ReversedContracts[itemsTradeCompleteEvent.IndxOfTrade];
                State.ReversedContracts.Remove(itemsTradeCompleteEvent.IndxOfTrade);
                State.Contracts.Remove(contractId);
                SharedLogic.Get<FabriquesModule>().SetFabriqueToNormal((contractId));
            }
        }

        /// <summary>
        /// EventManager rejects a second subscription of the same handler on the same module
        /// instance.
        /// </summary>
        protected override void AfterSetState()
        {
            SharedLogic.EventManager.SubscribeTo<ItemsTradeCompleteEvent>(TradeCompleteHandler);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new()
            {
                ReversedContracts = new(),
                Contracts = new(),
            };
        }

        public int GetTradeIdByFabrique(int id)
        {
            // Throws KeyNotFoundException for a fabrique with no open contract.
            return State.Contracts[id];
        }
    }
}
