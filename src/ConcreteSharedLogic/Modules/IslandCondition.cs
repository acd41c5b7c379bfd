/*
 * Builds a list of conditions from config entries and keeps a refresh timer and a pool of island
 * ids beside them. AddToList turns one ConditionConfig into a Condition and appends it.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    [Serializable]
    public class IslandCondition
    {
        public string ConditionId;
        public int RefreshTimer;
        public List<Condition> Conditions;
        public string[] IslandPool;

        public void AddToList(ConditionConfig config)
        {
            // The list is created on first use, so the first call works on an instance whose
            // Conditions is still null.
            if (Conditions == null)
            {
                Conditions = new List<Condition>();
            }
            
            // Each string field of the config goes through Enum.Parse; a name matching no member
            // throws before anything is added.
            var condition = new Condition()
            {
                CompareType = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType), config.CompareType),
                ConditionType = (SharedLogic.ConcreteSharedLogic.src.Modules.ActionType)Enum.Parse(typeof(SharedLogic.ConcreteSharedLogic.src.Modules.ActionType), config.ConditionType),
                TemporaryTypes = (SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats)Enum.Parse(typeof(SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats), config.TemporaryType),
                Counter = config.Counter,
                CompareId = config.ItemId
            };
            // Each call overwrites RefreshTimer, so the cooldown of the last added config is the
            // one kept.
            RefreshTimer = config.ConditionCooldown;
            Conditions.Add(condition);
        }
    }
}
