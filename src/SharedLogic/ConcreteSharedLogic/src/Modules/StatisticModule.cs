/*
 * Counts player actions per ActionType and per item, and remembers one hashed string per
 * TemporaryStats key. Item ids and strings are stored only as their ComputeHash value, with null
 * mapped to 0, so a read must pass the same string to match. StoreStatitic adds to a running total
 * and reports the new total through onStatsChanged. StoreTempStats overwrites the stored value,
 * and GetTempStats compares hashes.
 */
using System;
using System.Collections.Generic;
using SharedLogic.Core;
using MessagePack;
using Newtonsoft.Json;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public sealed class StatisticElement
    {
        [Key(0)] 
        public Dictionary<int, int> StaticticItem;
    }
    
    [MessagePackObject]
    public sealed class Statistic
    {
        [Key(0)]
        public Dictionary<ActionType, StatisticElement> StatisticDictionary;
        [Key(1)]
        public Dictionary<TemporaryStats, int> TemporaryStats;
    }
    
    public class StatisticModule : ModuleBase<Statistic>
    {
        /// <summary>
        /// Called after every StoreStatitic with the action type, the original item id string and
        /// the updated total; it may be null.
        /// </summary>
        public Action<ActionType, string, int> onStatsChanged;
        
        public StatisticModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
           
        }

        [SharedLogicCommand]
        public void StoreStatitic(ActionType type, string itemId, int count)
        {
            int id = itemId?.ComputeHash() ?? 0;
            
            // Example: calls with (type, "x", 3) and then (type, "x", 2) leave 5 under the hash of
            // "x", and the callback reports 5.
            if (State.StatisticDictionary.ContainsKey(type))
            {
                if (State.StatisticDictionary[type].StaticticItem.ContainsKey(id))
                {
                    State.StatisticDictionary[type].StaticticItem[id] += count;
                    
                }
                else
                {
                    State.StatisticDictionary[type].StaticticItem.Add(id, count);
                }
            }
            else
            {
                // The first use of a type creates its inner dictionary and seeds it with this
                // count.
                StatisticElement element = new StatisticElement()
                {
                    StaticticItem = new Dictionary<int, int>()
                };
                State.StatisticDictionary.Add(type, element);
                State.StatisticDictionary[type].StaticticItem.Add(id, count);
            }
            OnStatsChanged(type, itemId, GetStatisticCount(type, itemId));
        }

        [SharedLogicCommand]
        public void StoreTempStats(TemporaryStats type, string information)
        {
            int hash = information?.ComputeHash() ?? 0;
            // Only the latest string for each type is kept; a new value replaces the old one.
            if (State.TemporaryStats.ContainsKey(type))
            {
                State.TemporaryStats[type] = hash;
            }
            else
            {
                State.TemporaryStats.Add(type, hash);
            }
        }

        /// <summary>
        /// Returns true only when a value was stored for this type and that value equals the hash
        /// of information; a type that was never stored gives false, even for a null string.
        /// </summary>
        public bool GetTempStats(TemporaryStats type, string information)
        {
            int hash = information?.ComputeHash() ?? 0;
            
            if (State.TemporaryStats.ContainsKey(type))
            {
                return State.TemporaryStats[type] == hash;
            }

            return false;
        }

        /// <summary>
        /// Returns 0 both for an unseen type and for an unseen item, so absence and a zero total
        /// look the same.
        /// </summary>
        public int GetStatisticCount(ActionType type, string itemId)
        {
            int id = itemId?.ComputeHash() ?? 0;

            if (State.StatisticDictionary.ContainsKey(type))
            {
                if (State.StatisticDictionary[type].StaticticItem.ContainsKey(id))
                {
                    return State.StatisticDictionary[type].StaticticItem[id];
                }
                else return 0;
            }

            return 0;
        }

        private void OnStatsChanged(ActionType type, string id, int counter) => onStatsChanged?.Invoke(type, id, counter);

        /// <summary>
        /// Both dictionaries are created empty here, and the other methods index them without null
        /// checks.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new Statistic
            {
                StatisticDictionary = new Dictionary<ActionType, StatisticElement>(),
                TemporaryStats = new Dictionary<TemporaryStats, int>()
            };
        }
    }
}
