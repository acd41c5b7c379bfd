/*
 * Runs timed crafting for placed factories and ovens. Each one owns a three-slot storage: slot 0
 * holds input, slot 1 holds oven fuel and slot 2 holds output. RegisterNew takes the lowest free
 * integer id, creates the storage and subscribes UpdateState to its changes, so any item change
 * re-runs crafting for every fabrique. UpdateState picks the first recipe the input allows.
 * Factories then advance by absolute start and end timestamps, while ovens spend remaining
 * milliseconds against fuel burn windows and recurse to catch up several crafts at once.
 * AfterSetState must run before the other members, because it loads the storages module and the
 * recipe list they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using Items = SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class FabriquesModule : ModuleBase<FabriquesState>
    {
        /// <summary>
        /// Assigned in AfterSetState. Registration, removal and both crafting paths dereference it,
        /// so they need state to have been set first.
        /// </summary>
        public StoragesModule _storagesModule;
        /// <summary>
        /// Recipe definitions loaded in AfterSetState. GetReciepFromItemsAndFabrique scans them in
        /// list order and returns the first match.
        /// </summary>
        private List<FabriqueReciepes> _reciepes;

        public FabriquesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown id, as do the other
        /// id-taking lookups here.
        /// </summary>
        public ConcreteFabriqueState GetConcreteFabriqueinfo(int id)
        {
            return State.Fabriques[id];
        }

        public bool IsFabriqueEmpty(int id)
        {
            return SharedLogic.Get<StoragesModule>().IsEmpty(State.Fabriques[id].InventoryId);
        }

        [SharedLogicCommand]
        internal int RegisterNew(string fabriqueId, FabriqueState state)
        {
            // SingleOrDefault throws if two definitions share the id and yields null if none has
            // it.
            var fabriqueItem = Definitions.GetAll<FurnituresItems>()
                .SingleOrDefault(c => c.Id == fabriqueId);

            // Only factory and oven furniture can become fabriques; an unknown or other-typed id
            // is rejected.
            if (fabriqueItem == null ||
                (fabriqueItem.Type != FurnitureType.factory && fabriqueItem.Type != FurnitureType.oven))
            {
                throw new ArgumentException("fabriqueId " + fabriqueId);
            }

            // A linear scan for the lowest unused key, so ids freed by UnRegisterFabrique are
            // reused. For example, with keys {0, 1, 3} the new fabrique gets 2.
            for (var index = 0; index < int.MaxValue; ++index)
            {
                if (!State.Fabriques.ContainsKey(index))
                {
                    // Three slots: input (0), fuel (1) and output (2), matching the indexes the
                    // crafting code uses.
                    var inventoryID = _storagesModule.RegisterStorage(3);
					State.Fabriques.Add
                    (index,
                        new ConcreteFabriqueState()
                        {
                            InventoryId = inventoryID,
                            FactoryId = fabriqueId,
                            StateOfFabrique = state
                        }
                    );
                    // A fabrique placed as broken is also registered with BrokenFabriquesModule
                    // under the same index.
                    if (state == FabriqueState.Broken)
                    {
                        SharedLogic.Get<BrokenFabriquesModule>().RegisterBrokenFabrique(index, fabriqueId);
                    }
                    // Without this subscription, adding or removing items would not start or
                    // advance crafting until some other UpdateState call.
                    _storagesModule.SubscribeToChange(UpdateState, inventoryID);

                    return index;
                }
            }

            // Reached only when every non-negative int key is already taken.
            throw new OverflowException();
        }

        public void UnRegisterFabrique(int id)
        {
            if (!State.Fabriques.ContainsKey(id))
            {
                throw new ArgumentOutOfRangeException("id");
            }

            // The storage is released before the entry is removed, because the entry holds the
            // storage id.
            _storagesModule.UnRegisterStorage(State.Fabriques[id].InventoryId);
            State.Fabriques.Remove(id);
            SharedLogic.EventManager.PushEvent(new FabriquesModuleChangeEvent());
        }

        [SharedLogicCommand]
        internal void UpdateState()
        {
            // Processes every fabrique, not just the one whose storage changed.
            foreach (int key in State.Fabriques.Keys)
            {
                var fab = State.Fabriques[key];
                var storageItems = _storagesModule.GetAllElements(fab.InventoryId);

                // Read once per fabrique, so all catch-up work for that fabrique measures against
                // the same instant.
                var currTimeStamp = SharedTime.GetTimestamp(true);

                switch (fab.FurnitureItem.Type)
                {
                    case FurnitureType.oven:
                        ProceedOven(storageItems, fab, currTimeStamp);
                        break;
                    case FurnitureType.factory:
                        ProceedFactory(storageItems, fab, currTimeStamp);
                        break;
                    default:
                        // Furniture types other than oven and factory throw.
                        throw new NotFiniteNumberException();
                }

                // Stamps the check time after processing, so the next oven pass measures its
                // elapsed time from now.
                fab.LastCheckedTime = currTimeStamp;
            }

            // One change event per pass, not one per fabrique.
            SharedLogic.EventManager.PushEvent(new FabriquesModuleChangeEvent());
        }

        /// <summary>
        /// Advances a factory. If no recipe is available it clears progress. If the recipe differs
        /// from the one in progress it starts a new cycle. If the recipe is unchanged and its end
        /// time has passed it completes a cycle.
        /// </summary>
        private void ProceedFactory(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState,
            long currTimeStamp)
        {
            var availableReciepe = GetReciepFromItemsAndFabrique(storageItems, concreteFabriqueState);

            if (availableReciepe == null)
            {
                concreteFabriqueState.CurrentReciepeInProgress = null;
                return;
            }

            // A new cycle starts only if the output slot is empty or already holds this product;
            // setting the slot's item id then reserves it for the product. Example: a 30 s recipe
            // started at 1000 ends at 31000.
            if (concreteFabriqueState.CurrentReciepeInProgress != availableReciepe.RecipeId)
            {
                if (storageItems[2].IsEmpty() || availableReciepe.ProductId == storageItems[2].ItemId)
                {
                    concreteFabriqueState.StartTimeStamp = SharedTime.GetTimestamp(true);
                    concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp +
                                                         availableReciepe.CraftTimeInSeconds * 1000;
                    concreteFabriqueState.CurrentReciepeInProgress = availableReciepe.RecipeId;

                    ((IGameItemStackInternal) storageItems[2]).ItemId = availableReciepe.ProductId;

                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.StartRecipeCraft,
                        availableReciepe.RecipeId, 1);
                    return;
                }

                // The output slot holds a different item, so nothing can run.
                concreteFabriqueState.CurrentReciepeInProgress = null;
                return;
            }


            // Only the first requirement's count is taken from slot 0, cast to byte.
            if (concreteFabriqueState.EndTimeStamp <= currTimeStamp)
            {
                ((IGameItemStackInternal) storageItems[0]).RemoveCount((byte) availableReciepe.Requirements.Values.First());
                if (storageItems[0].Count == 0)
                    _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, 0, false);

                ((IGameItemStackInternal) storageItems[2]).ItemId = availableReciepe.ProductId;
                ((IGameItemStackInternal) storageItems[2]).Add((byte) availableReciepe.Count, 0);

                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Smelt, availableReciepe.ProductId,
                    availableReciepe.Count);

                // The next cycle starts at the previous end rather than now, so overdue time
                // carries over. With start 0, end 30000 and now 70000, one completion gives end
                // 60000. The recursive call then completes again, giving end 90000, and stops.
                concreteFabriqueState.StartTimeStamp = concreteFabriqueState.EndTimeStamp;
                concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp +
                                                     availableReciepe.CraftTimeInSeconds * 1000;


                // Recursion also stops when inputs run out or the output is full, because no
                // recipe is then found and progress is cleared.
                ProceedFactory(storageItems, concreteFabriqueState, currTimeStamp);
            }
        }

        /// <summary>
        /// Burns one fuel item from slot 1 if it is a resource with positive BaseFuelTime. The burn
        /// lasts BurningSpeed × BaseFuelTime × 1000 ms, truncated to int; BurningSpeed 1.5 and
        /// BaseFuelTime 10 give 15000 ms. Without usable fuel the oven is paused.
        /// </summary>
        void RecalcOvenFuel(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState,
            long currTimeStamp, long timeToFirelast, ref bool needMoreRecalc)
        {
            if (!storageItems[1].IsEmpty() && storageItems[1].Item is Items.ResourceGameItem &&
                (storageItems[1].Item as Items.ResourceGameItem).BaseFuelTime > 0)
            {
                var item = storageItems[1].Item as Items.ResourceGameItem;

                ((IGameItemStackInternal) storageItems[1]).RemoveOne();
                concreteFabriqueState.CurrentFuel = storageItems[1].ItemId;
                if (timeToFirelast < 0) //fire has gone out, start new fire duration from current timestamp
                {
                    concreteFabriqueState.StartFuelTime = currTimeStamp;
                }
                else //still has fire, add time
                {
                    // Chaining from the old end keeps consecutive burn windows contiguous.
                    concreteFabriqueState.StartFuelTime = concreteFabriqueState.EndFuelTime;
                }

                concreteFabriqueState.EndFuelTime = concreteFabriqueState.StartFuelTime +
                                                    (int) (concreteFabriqueState.FurnitureItem.BurningSpeed *
                                                           item.BaseFuelTime * 1000);
                if (storageItems[1].Count == 0)
                    _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, 1, true);

                // Only ever set to true here, telling the caller to re-run ProceedOven with the
                // new fire.
                needMoreRecalc = true;
                concreteFabriqueState.IsProgressStoped = false;
            }
            else
            {
                concreteFabriqueState.IsProgressStoped = true;
            }
        }

        /// <summary>
        /// Ovens track remaining craft time in MsToEnd rather than an end timestamp, because craft
        /// time only passes while fuel burns. Elapsed time since LastCheckedTime is split between
        /// craft completion and fuel burnout, whichever comes first, with recursion for the rest.
        /// </summary>
        private void ProceedOven(List<GameItemsStack> storageItems, ConcreteFabriqueState concreteFabriqueState,
            long currTimeStamp)
        {
            var availableReciepe = GetReciepFromItemsAndFabrique(storageItems, concreteFabriqueState);

            if (availableReciepe == null)
            {
                // With no recipe the oven is idle, not paused.
                concreteFabriqueState.CurrentReciepeInProgress = null;
                concreteFabriqueState.IsProgressStoped = false;
                return;
            }

            if (concreteFabriqueState.CurrentReciepeInProgress != availableReciepe.RecipeId)
            {
                if (storageItems[2].IsEmpty() || availableReciepe.ProductId == storageItems[2].ItemId)
                {
                    // Starting needs a compatible output slot and either a fire still burning or
                    // usable fuel in slot 1.
                    if (currTimeStamp < concreteFabriqueState.EndFuelTime ||
                        (!storageItems[1].IsEmpty() && storageItems[1].Item is Items.ResourceGameItem &&
                         (((Items.ResourceGameItem) storageItems[1].Item)).BaseFuelTime > 0))
                    {
                        concreteFabriqueState.StartTimeStamp = currTimeStamp;
                        // The fire is out, so one fuel item is lit now.
                        if (concreteFabriqueState.EndFuelTime <= currTimeStamp)
                        {
                            var item = storageItems[1].Item as Items.ResourceGameItem;
                            concreteFabriqueState.CurrentFuel = storageItems[1].ItemId;
                            ((IGameItemStackInternal) storageItems[1]).RemoveOne();
                            concreteFabriqueState.StartFuelTime = currTimeStamp;
                            concreteFabriqueState.EndFuelTime = concreteFabriqueState.StartFuelTime +
                                                                (int) (concreteFabriqueState.FurnitureItem
                                                                           .BurningSpeed * item.BaseFuelTime * 1000);
                        }

                        concreteFabriqueState.MsToEnd = availableReciepe.CraftTimeInSeconds * 1000;
                        concreteFabriqueState.CurrentReciepeInProgress = availableReciepe.RecipeId;
                        concreteFabriqueState.IsProgressStoped = false;
                        ((IGameItemStackInternal) storageItems[2]).ItemId = availableReciepe.ProductId;
                        // Progress from here is measured from the start of this craft.
                        concreteFabriqueState.LastCheckedTime = currTimeStamp;
                        if (storageItems[1].Count == 0)
                            _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, 1, false);

                        SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.StartRecipeCraft,
                            availableReciepe.RecipeId, 1);

                        return;
                    }
                }

                // The output is blocked or there is no fire or fuel, so the oven stays idle.
                concreteFabriqueState.CurrentReciepeInProgress = null;
                concreteFabriqueState.IsProgressStoped = false;
                return;
            }

            var neededCount = availableReciepe.Requirements.Values.First();

            // Milliseconds since the last oven check.
            var difference = currTimeStamp - concreteFabriqueState.LastCheckedTime;

            var msToEnd = concreteFabriqueState.MsToEnd;
            // Remaining burn time measured from the last check. It is negative if the fire ended
            // before that check.
            var MsToEndFuel = concreteFabriqueState.EndFuelTime - concreteFabriqueState.LastCheckedTime;
            var isRecheEndFaster = msToEnd < difference;
            var isFuelEndFaster = MsToEndFuel < difference;
            var needRecalcOven = false;

            // While paused, refuelling restarts the clock at now, so time spent without fire is
            // not counted toward the craft.
            if (concreteFabriqueState.IsProgressStoped)
            {
                RecalcOvenFuel(storageItems, concreteFabriqueState, currTimeStamp, MsToEndFuel, ref needRecalcOven);
                if (needRecalcOven)
                {
                    concreteFabriqueState.LastCheckedTime = currTimeStamp;
                    ProceedOven(storageItems, concreteFabriqueState, currTimeStamp);
                }

                return;
            }

            // Neither the craft nor the fire ends within the elapsed time, so progress is just
            // subtracted. For example, MsToEnd 20000, fire 50000 and elapsed 5000 give MsToEnd
            // 15000.
            if (!isRecheEndFaster && !isFuelEndFaster && msToEnd > 0)
            {
                concreteFabriqueState.MsToEnd -= difference;
                return;
            }
            bool isRecipeEndWithFuel = false;
            // The fire ends first or together with the craft. The clock moves to the burnout, the
            // burnt time comes off the craft and a new fuel item is tried. For example, craft
            // 10000, fire 4000 and elapsed 8000 leave a craft of 6000 at the burnout.
            var isFuelsEndFirst = msToEnd >= MsToEndFuel;
            if (isFuelsEndFirst)
            {
                concreteFabriqueState.LastCheckedTime += MsToEndFuel;
                if (MsToEndFuel > 0)
                    concreteFabriqueState.MsToEnd -= MsToEndFuel;
                // If the burnt time covered the whole craft, the craft counts as completed at the
                // burnout.
                if (concreteFabriqueState.MsToEnd <= 0)
                {
                    isRecipeEndWithFuel = true;
                    needRecalcOven = true;
                }
                RecalcOvenFuel(storageItems, concreteFabriqueState, currTimeStamp, MsToEndFuel, ref needRecalcOven);
            }

            // The craft finishes before the fire, or both end together.
            if (!isFuelsEndFirst || isRecipeEndWithFuel)
            {
                // Here MsToEnd minus msToEnd leaves zero.
                if (!isRecipeEndWithFuel)
                    concreteFabriqueState.MsToEnd -= msToEnd;

                ((IGameItemStackInternal) storageItems[0]).RemoveCount((byte) neededCount);

                ((IGameItemStackInternal) storageItems[2]).ItemId = availableReciepe.ProductId;
                ((IGameItemStackInternal) storageItems[2]).Add((byte) availableReciepe.Count, 0);

                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Smelt, availableReciepe.ProductId,
                    availableReciepe.Count);

                // The next cycle begins at the burnout, or at the point where this craft ended.
                concreteFabriqueState.StartTimeStamp = isRecipeEndWithFuel
                    ? concreteFabriqueState.LastCheckedTime
                    : (concreteFabriqueState.LastCheckedTime + msToEnd);
                concreteFabriqueState.EndTimeStamp = concreteFabriqueState.StartTimeStamp +
                                                     availableReciepe.CraftTimeInSeconds * 1000;
                // Adding rather than assigning keeps any negative remainder from the finished
                // craft.
                concreteFabriqueState.MsToEnd += availableReciepe.CraftTimeInSeconds * 1000;

                // With enough input for another craft, the clock moves to this craft's end and the
                // oven re-runs to spend the remaining elapsed time.
                if (storageItems[0].Count >= neededCount)
                {
                    if (!isRecipeEndWithFuel)
                        concreteFabriqueState.LastCheckedTime += msToEnd;
                    needRecalcOven = true;
                }

                if (storageItems[0].Count == 0)
                    _storagesModule.RemoveAt(concreteFabriqueState.InventoryId, 0, true);
            }


            // The recursion continues until the elapsed time is used up, the fire cannot be
            // refuelled or no recipe remains.
            if (needRecalcOven)
            {
                ProceedOven(storageItems, concreteFabriqueState, currTimeStamp);
            }


        }

        [SharedLogicCommand]
        internal int SpeedUpCurReciepe(int fabriqueId)
        {
            // Brings progress current so the price reflects the real remaining time.
            UpdateState();
            var moneyModule = SharedLogic.Get<MoneyModule>();
            var price = GetSpeedUpPrice(State.Fabriques[fabriqueId]);
            // If the money cannot be spent, nothing changes and -1 is returned.
            if (moneyModule.SpendMoney(price))
            {
                var fab = State.Fabriques[fabriqueId];
                switch (fab.FurnitureItem.Type)
                {
                    case FurnitureType.oven:
                    {
                        // Shortens the fire by the skipped craft time but keeps EndFuelTime at
                        // least one ms before now. With MsToEnd zero, the UpdateState below then
                        // completes the craft.
                        var start = fab.EndFuelTime - fab.MsToEnd;
                        if (start <= SharedTime.GetTimestamp(true) - 1)
                        {
                            start = SharedTime.GetTimestamp(true) - 1;
                        }

                        fab.MsToEnd = 0;
                        fab.EndFuelTime = start;

                        fab.IsProgressStoped = false;
                        break;
                    }
                    case FurnitureType.factory:
                    {
                        // An end time already in the past makes the following UpdateState complete
                        // the cycle.
                        fab.EndTimeStamp = SharedTime.GetTimestamp(true) - 1;
                        break;
                    }
                }


                UpdateState();
                return (int) price;
            }


            return -1;
        }

        public uint GetSpeedUpPrice(int id)
        {
            return GetSpeedUpPrice(State.Fabriques[id]);
        }

        /// <summary>
        /// Charges one unit per started minute, with a minimum of 1. The milliseconds are truncated
        /// to seconds first. For example, 125000 ms gives 125 s, which costs 3; 59999 ms gives 59
        /// s, which costs 1; and 0 ms costs 1.
        /// </summary>
        private uint GetSpeedUpPrice(ConcreteFabriqueState concreteFabriqueState)
        {
            var diff = (GetMsToEnd(concreteFabriqueState) / 1000);
            long speed = diff / 60;
            if (diff % 60 != 0 || speed == 0)
            {
                speed++;
            }


            return (uint) speed;
        }

        /// <summary>
        /// Factories report time left until the end timestamp, floored at zero. Ovens report their
        /// stored remaining time. Any other type throws.
        /// </summary>
        public long GetMsToEnd(ConcreteFabriqueState concreteFabriqueState)
        {
            var currTimeStamp = SharedTime.GetTimestamp(true);

            switch (concreteFabriqueState.FurnitureItem.Type)
            {
                case FurnitureType.oven:
                    return GetMsToEndOven(concreteFabriqueState, currTimeStamp);
                case FurnitureType.factory:
                {
                    var timeRemain = concreteFabriqueState.EndTimeStamp - currTimeStamp;
                    if (timeRemain < 0)
                        timeRemain = 0;

                    return timeRemain;
                }
            }


            throw new ArgumentException("FurnitureType");
        }


        /// <summary>
        /// Ignores currTimeStamp and returns MsToEnd as of the last UpdateState.
        /// </summary>
        public long GetMsToEndOven(ConcreteFabriqueState concreteFabriqueState, long currTimeStamp)
        {
            return concreteFabriqueState.MsToEnd;
        }

        public bool Exist(int id)
        {
            return State.Fabriques.ContainsKey(id);
        }

        /// <summary>
        /// Returns the first recipe for this fabrique's FactoryId whose requirements are all met by
        /// slot 0 and whose product count fits in slot 2. Each requirement is checked against slot
        /// 0 alone, so every requirement key must be slot 0's item. The output item id is not
        /// compared here; callers check it. For example, StackSize 64 with 60 in the slot has room
        /// for 4, so a recipe yielding 5 is skipped.
        /// </summary>
        public FabriqueReciepes GetReciepFromItemsAndFabrique(List<GameItemsStack> items,
            ConcreteFabriqueState state)
        {
            if (items[0].IsEmpty())
                return null;

            for (int i = 0; i < _reciepes.Count; i++)
            {
                var recipe = _reciepes[i];
                if (recipe.FactoryID != state.FactoryId)
                    continue;

                bool isReady = true;
                foreach (var requirement in recipe.Requirements)
                {
                    bool isMaterialReady = false;

                    if (items[0].ItemId == requirement.Key && items[0].Count >= requirement.Value)
                    {
                        if (items[2].IsEmpty() ||
                            recipe.Count <= items[2].Item.StackSize - items[2].Count)
                            isMaterialReady = true;
                    }

                    if (!isMaterialReady)
                        isReady = false;
                }

                if (isReady)
                {
                    return recipe;
                }
            }

            return null;
        }

        /// <summary>
        /// Order matters: the module and subscriptions, then the recipes, then UpdateState, which
        /// needs both to catch up time passed since the state was saved.
        /// </summary>
        protected override void AfterSetState()
        {
            _storagesModule = SharedLogic.Get<StoragesModule>();
            foreach (var fab in State.Fabriques)
            {
                _storagesModule.SubscribeToChange(UpdateState, fab.Value.InventoryId);
            }

            _reciepes = Definitions.GetAll<FabriqueReciepes>();

            UpdateState();


            SharedLogic.Get<BrokenFabriquesModule>();
        }

        protected override void MakeDefaultStateProtected()
        {
            // The default is an empty dictionary.
            State = new FabriquesState()
            {
                Fabriques = new Dictionary<int, ConcreteFabriqueState>()
            };
        }

        /// <summary>
        /// Records Build and PrebuildRecovery statistics and raises the event only on an actual
        /// transition to Normal. Repeat calls do nothing.
        /// </summary>
        internal void SetFabriqueToNormal(int indxOfFabrique)
        {
            if (State.Fabriques[indxOfFabrique].StateOfFabrique != FabriqueState.Normal)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build,
                    State.Fabriques[indxOfFabrique].FactoryId, 1);
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.PrebuildRecovery,
                    State.Fabriques[indxOfFabrique].FactoryId, 1);

                State.Fabriques[indxOfFabrique].StateOfFabrique = FabriqueState.Normal;

                SharedLogic.EventManager.PushEvent(new FabriqueStateChangeEvent());
            }
        }
    }


    /// <summary>
    /// Serialized with MessagePack; the Key indexes define the stored layout.
    /// </summary>
    [MessagePackObject]
    public class FabriquesState
    {
        [Key(0)] public Dictionary<int, ConcreteFabriqueState> Fabriques;
    }
}
