/*
 * Rolls item drops through three layers of weighted tables: a root table chosen by drop id yields
 * tier ids, each tier table yields a block id, and each block table yields an item definition with
 * a count. Tables are built from definitions whenever state is set and kept in three caches keyed
 * by id. Each table is created with the state's seed and is handed the current step before use.
 * GetDrop walks the layers, packs the items into a DropResult and then advances the step. Two
 * further methods read the same definitions without rolling, to list every reachable item or to
 * estimate the likeliest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.Core;
using MessagePack;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class DropModule : ModuleBase<DropState>
    {
        /// <summary>
        /// Plain item id and count pair returned by GetAllPossibleDrop, with no weight or
        /// durability.
        /// </summary>
        public class DropObject
        {
            public string Id;
            public int Count;
        }

        /// <summary>
        /// Root tables keyed by DropId. They stay null until AfterSetState has run, so a lookup
        /// before that throws on ContainsKey.
        /// </summary>
        private Dictionary<string, RootDiceTable> _rootCache;
        private Dictionary<string, TierDiceTable> _tierCache;
        private Dictionary<string, BlockDiceTable> _blockCache;

        /// <summary>
        /// Reads and writes the step directly in State, so the step advanced by each drop is stored
        /// with the seed in the module's state.
        /// </summary>
        private ulong _step { get => State.Step; set => State.Step = value; }

        public DropModule(SharedLogicCore sharedLogic) : base(sharedLogic) 
        {
        }

        /// <summary>
        /// Groups every RootDiceDef by DropId into one table per id, with one unit per def. For
        /// example, three defs with DropId "chest" give one table with three units. Each call
        /// replaces the whole cache.
        /// </summary>
        private void CacheRootTables()
        {
            var rootTables = Definitions.GetAll<RootDiceDef>();
            _rootCache = new Dictionary<string, RootDiceTable>();

            foreach (var rootDef in rootTables)
            {
                RootDiceTable table = null;

                if (_rootCache.ContainsKey(rootDef.DropId))
                {
                    table = _rootCache[rootDef.DropId];
                }
                else
                {
                    table = new RootDiceTable(State.Seed);
                    _rootCache.Add(rootDef.DropId, table);
                }

                table.AddUnit(new RootDiceUnit(rootDef));
            }
        }
        /// <summary>
        /// Same grouping as CacheRootTables, keyed by TierId.
        /// </summary>
        private void CacheTierTables()
        {
            var tierTables = Definitions.GetAll<TierDiceDef>();
            _tierCache = new Dictionary<string, TierDiceTable>();

            foreach (var tierDef in tierTables)
            {
                TierDiceTable table = null;

                if (_tierCache.ContainsKey(tierDef.TierId))
                {
                    table = _tierCache[tierDef.TierId];
                }
                else
                {
                    table = new TierDiceTable(State.Seed);
                    _tierCache.Add(tierDef.TierId, table);
                }

                table.AddUnit(new TierDiceUnit(tierDef));
            }
        }
        /// <summary>
        /// Same grouping as CacheRootTables, keyed by BlockId.
        /// </summary>
        private void CacheBlockTables()
        {
            var blockTables = Definitions.GetAll<BlockDiceDef>();
            _blockCache = new Dictionary<string, BlockDiceTable>();

            foreach (var blockDef in blockTables)
            {
                BlockDiceTable table = null;

                if (_blockCache.ContainsKey(blockDef.BlockId))
                {
                    table = _blockCache[blockDef.BlockId];
                }
                else
                {
                    table = new BlockDiceTable(State.Seed);
                    _blockCache.Add(blockDef.BlockId, table);
                }

                table.AddUnit(new BlockDiceUnit(blockDef));
            }
        }

        /// <summary>
        /// Sets the stored step first, so this roll uses the given step and the step afterwards is
        /// step + 1. This overwrites the step kept in state.
        /// </summary>
        public DropResult GetDrop(string dropId, ulong step)
        {
            _step = step;
            return GetDrop(dropId);
        }
        /// <summary>
        /// Order matters: the root roll picks one RootDiceDef whose non-empty slots name tier
        /// tables, those tier tables pick block tables, and the block tables pick items. The result
        /// records the step used for all these rolls, and only then is the step increased, so the
        /// next call rolls with step + 1.
        /// </summary>
        public DropResult GetDrop(string dropId)
        {
        
            var root = GetRootDiceTable(dropId).Dice();
            var tierIds = GetTierIds(root.Definition);
            var tierTables = GetTierDiceTables(tierIds);
            var blockTables = GetBlockDiceTables(tierTables);

            var items = GetItems(blockTables);
            var result = new DropResult(_step, State.Seed, items);

            IncreaseStep();
            return result;
        }

        /// <summary>
        /// Estimates without rolling. It takes the tier named in the most slots across this drop's
        /// root defs, then that tier's def with the highest weight, then the item def with the
        /// highest weight in that block. Ties keep the first one met, because each comparison is
        /// strictly greater.
        /// </summary>
        public string GetMostPossibleItemIdInDrop(string dropId)
        {
            var rootDefs = Definitions.GetAll<RootDiceDef>().Where(c => c.DropId == dropId);
            var tierDefs = Definitions.GetAll<TierDiceDef>();
            var blockDefs = Definitions.GetAll<BlockDiceDef>();

            Dictionary<string, int> possibleTiers = new Dictionary<string, int>(); //  словарь с вероятностью выпадения tierId из разных RootDiceDef

            //ищем самую вероятную tier
            int maxRootCount = 0; //записывает максимальное значение Slots[i] содержащих один и тот же tier
            string tier = string.Empty; //записывает самый можвероятный tierId

            foreach (var r in rootDefs) //перебираем rootDef для данного dropId
            {
                foreach (var t in r.Slots) //перебираем возможные tierId из определенного rootDef
                {
                    if (!possibleTiers.ContainsKey(t)) //если tierId не был найден ранее - добавляем
                        possibleTiers[t] = 1;
                    else //иначе - увеличиваем их кол-во на 1
                        possibleTiers[t] += 1;
                }
            }

            // For example, slots {A,B} and {A,C} count A=2, B=1 and C=1, so A is chosen.
            foreach (var pair in possibleTiers) //перебираем посчитанные ранее tierId
            {
                if(pair.Value > maxRootCount) //если кол-во tierId больше максимального 
                {
                    tier = pair.Key;
                    maxRootCount = pair.Value;
                }
            }

            //ищем самый вероятный block
            var tierDef = tierDefs.Where(c => c.TierId == tier);
            string block = string.Empty;
            float weight = 0; // вес block

            foreach(var t in tierDef) //перебор tierDef
            {
                if(t.Weight > weight) //если вес данного tier больше
                {
                    block = t.BlockId; //записываем блок
                    weight = t.Weight;
                }
            }

            //выбираем самый вероятный item
            var blockDef = blockDefs.Where(c => c.BlockId == block); 
            string result = string.Empty; // выходной itemId
            weight = 0f;

            foreach(var b in blockDef) //перебор dropItems
            {
                if(b.Weight > weight) //перезаписываем результат если вес данного drop больше
                {
                    result = b.Id;
                    weight = b.Weight;
                }
            }

            // An empty result means nothing matched, for example an unknown dropId or no item
            // weight above zero. That case is thrown instead of being returned.
            if (string.IsNullOrEmpty(result))
                throw new ArgumentOutOfRangeException("itemId");
            else
                return result;
        }
    
        /// <summary>
        /// Lists every item def reachable from this drop through any slot and tier, ignoring
        /// weights. Tier and block ids are deduplicated but item entries are not, so an item that
        /// sits in two blocks appears twice.
        /// </summary>
        public List<DropObject> GetAllPossibleDrop(string dropId)
        {
            var rootDefs = Definitions.GetAll<RootDiceDef>();
            var tierDefs = Definitions.GetAll<TierDiceDef>();
            var blockDefs = Definitions.GetAll<BlockDiceDef>();

            var dropRootDefs = rootDefs.FindAll(x => x.DropId == dropId);

            List<string> allTiersInDropId = new List<string>();

            for (int i = 0; i < dropRootDefs.Count(); i++)
            {
                foreach (var tiers in dropRootDefs[i].Slots)
                {
                    allTiersInDropId.Add(tiers);
                }
            }
            allTiersInDropId = allTiersInDropId.Distinct().ToList();


            List<string> allBlockIds = new List<string>();

            for (int i = 0; i < allTiersInDropId.Count; i++)
            {
                var blockDef = tierDefs.FindAll(x => x.TierId == allTiersInDropId[i]);

                for (int j = 0; j < blockDef.Count; j++)
                {
                    allBlockIds.Add(blockDef[j].BlockId);
                }
            }
            allBlockIds = allBlockIds.Distinct().ToList();

            List<DropObject> drop = new List<DropObject>();

            for (int i = 0; i < allBlockIds.Count; i++)
            {
                foreach (var itemDef in blockDefs.Where(x => x.BlockId == allBlockIds[i]))
                {
                    drop.Add(new DropObject() { Id = itemDef.Id, Count = itemDef.Count });
                }
            }

            return drop;
        }



        /// <summary>
        /// Throws when the drop id has no cached table; otherwise it hands the table the current
        /// step before returning it. The tier and block lookups below follow the same pattern.
        /// </summary>
        internal RootDiceTable GetRootDiceTable(string dropId)
        {
            if (!_rootCache.ContainsKey(dropId))
                throw new NullReferenceException($"Root table with id:{dropId} not found in cache");

            var table = _rootCache[dropId];
            table.SetRandomStep(_step);
            return table;
        }
        /// <summary>
        /// Keeps slot ids in order and drops null or empty ones, so an empty slot rolls nothing. A
        /// repeated id stays repeated and yields the same cached tier table twice.
        /// </summary>
        internal string[] GetTierIds(RootDiceDef def)
        {
            var result = new List<string>();

            foreach (var id in def.Slots)
            {
                if (!String.IsNullOrEmpty(id))
                    result.Add(id);
            }

            return result.ToArray();
        }
        internal TierDiceTable[] GetTierDiceTables(string[] tierIds)
        {
            var tables = new TierDiceTable[tierIds.Length];

            for (int i = 0; i < tierIds.Length; i++)
            {
                tables[i] = GetTierDiceTable(tierIds[i]);
            }

            return tables;
        }
        internal TierDiceTable GetTierDiceTable(string tierId)
        {
            if (!_tierCache.ContainsKey(tierId))
                throw new NullReferenceException($"Tier table with id: {tierId} not found in cache");

            var table = _tierCache[tierId];
            table.SetRandomStep(_step);
            return table;
        }
        /// <summary>
        /// Rolls one block per tier table entry. Repeated entries share one cached table, so the
        /// per-table list makes each repeat reroll until it gets a block that table has not yet
        /// given in this drop. For example, tier T with blocks X and Y listed three times gives X,
        /// then Y, and the third entry is skipped.
        /// </summary>
        internal BlockDiceTable[] GetBlockDiceTables(TierDiceTable[] tierDiceTables)
        {
            var blockTables = new List<BlockDiceTable>();

            var blocks = new Dictionary<TierDiceTable, List<string>>();

            for (int i = 0; i < tierDiceTables.Length; i++)
            {
                if (!blocks.ContainsKey(tierDiceTables[i]))
                    blocks.Add(tierDiceTables[i], new List<string>());


                var block = tierDiceTables[i].Dice().Definition.BlockId;

                bool toContinue = true;

                // Rerolls only on a duplicate. The All check ends the loop once every unit's block
                // is already used, since no reroll could then leave it.
                while (blocks[tierDiceTables[i]].Contains(block))
                {
                    if (tierDiceTables[i].Units.All(c => blocks[tierDiceTables[i]].Contains(c.Definition.BlockId)))
                    {
                        toContinue = false;
                        break;
                    }

                    block = tierDiceTables[i].Dice().Definition.BlockId;
                }

                if (!toContinue)
                    continue;

                blocks[tierDiceTables[i]].Add(block);

                var table = GetBlockDiceTable(block);
                blockTables.Add(table);
            }

            return blockTables.ToArray();
        }
        internal BlockDiceTable GetBlockDiceTable(string blockId)
        {
            if (!_blockCache.ContainsKey(blockId))
                throw new NullReferenceException($"Block with id: {blockId} not found in cache");

            var table = _blockCache[blockId];
            table.SetRandomStep(_step);
            return table;
        }

        /// <summary>
        /// Rolls once per block table into an id-to-count map. A later roll of the same item id
        /// overwrites the earlier count.
        /// </summary>
        internal Dictionary<string, int> GetItemPairs(BlockDiceTable[] tables)
        {
            var resultDict = new Dictionary<string, int>();

            for(int i = 0; i < tables.Length; i++)
            {
                var item = tables[i].Dice();
                resultDict[item.Definition.Id] = item.Definition.Count;
            }

            return resultDict;
        }

        /// <summary>
        /// Rolls one item per block table. Durability comes from a generator seeded with seed XOR
        /// step, truncated to int, so the same seed and step give the same multipliers.
        /// </summary>
        internal List<DropResultItem> GetItems(BlockDiceTable[] tables)
        {
            var resultList = new List<DropResultItem>();
            var durabilityRandom = new Random(unchecked((int)State.Seed ^ (int)_step));

            for (int i = 0; i != tables.Length; i++)
            {
                var item = tables[i].Dice();
                var count = item.Definition.Count;
                var isDurabilityble = Definitions.Get<GameItem>(item.Definition.Id) is IDurabityble;

                // Durable items are split into one entry per unit, each with its own multiplier
                // drawn from the def's min and max. For example, Count 3 gives three entries of
                // Count 1, and a count of zero or less gives no entries. Other items stay as one
                // entry with multiplier 1.
                if (isDurabilityble)
                {
                    for (; count > 0; count--)
                    {
                        resultList.Add(
                            new DropResultItem(item.Definition.Id, 1,
                            durabilityRandom.NextFloat(item.Definition.DurabilityMinMult, item.Definition.DurabilityMaxMult)));
                    }
                }
                else 
                {
                    resultList.Add(
                        new DropResultItem(item.Definition.Id, count, 1f));
                }
            }
            return resultList;
        }

        private void IncreaseStep()
        {
            _step++;
        }

        /// <summary>
        /// Rebuilds all three caches each time state is set, so every table is created with the
        /// current state's seed.
        /// </summary>
        protected override void AfterSetState()
        {
            CacheRootTables();
            CacheTierTables();
            CacheBlockTables();
        }

        /// <summary>
        /// A fresh state gets a random seed and starts at step 0.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new DropState()
            {
                Seed = new Random().Next(),
                Step = 0,
            };
        }
    }
}
