/*
 * Updates three module saves in the save dictionary that is keyed by module hash. The skillpoints
 * value is converted to an int inside a SafeInt. The energy state is copied field by field, with
 * the current energy wrapped in a SafeInt. Each mail object is copied with its count wrapped in a
 * SafeInt. Each block runs only when that module's entry exists, and it overwrites the entry with
 * the new serialized layout.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    using ConcreteSLCreater = global::ConcreteSharedLogic.ConcreteSLCreater;
    using EnergyModule = global::ConcreteSharedLogic.Modules.EnergyModule;
    using Energy = global::ConcreteSharedLogic.Modules.Energy;
    using MailStorageModule = global::ConcreteSharedLogic.Modules.MailStorageModule;
    using MailStorageObject = global::ConcreteSharedLogic.Modules.MailStorageObject;
    using MailObject = global::ConcreteSharedLogic.Modules.MailObject;

    public class VersionTwoMigrator
    {
        /// <summary>
        /// Changes the dictionary in place. Each module section is independent, so a missing entry
        /// only skips that section.
        /// </summary>
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            var concretInterpretator = ConcreteSLCreater.ConcretHashMaps;
            var core = ConcreteSLCreater.CreateNewSharedLogic();
            core.UpdateSerializedState();

            //from uint to int
            #region skillpoints module
            if (saves.ContainsKey(concretInterpretator.TypeToHashMap[typeof(SkillpointsModule)]))
            {
                var hashkey = concretInterpretator.TypeToHashMap[typeof(SkillpointsModule)];
                var oldState = Serializer.Deserialize<SkillpointsStateOld>(saves[hashkey]);
                var newState = new SkillpointsState
                {
                    Value = new SafeInt()
                };
                int skillpoint = 0;
                // Values of 999 or more are reset to 0 instead of kept. For example, 42 stays 42,
                // while 1500 becomes 0. This keeps every cast value small enough for an int.
                if (oldState.Value < 999)
                {
                    skillpoint = (int)oldState.Value;
                }
                newState.Value.Value = skillpoint;
                saves[hashkey] = Serializer.Serialize(newState);
            }
            #endregion

            #region energy module
            if (saves.ContainsKey(concretInterpretator.TypeToHashMap[typeof(EnergyModule)]))
            {
                var hashkey = concretInterpretator.TypeToHashMap[typeof(EnergyModule)];
                var oldState = Serializer.Deserialize<EnergyOld>(saves[hashkey]);
                // The new state is filled from the old one field by field. Only CurrentEnergy
                // changes shape, moving into a new SafeInt.
                var newState = new Energy
                {
                    CurrentEnergy = new SafeInt()
                };

                newState.EnergyRewardCount = oldState.EnergyRewardCount;
                newState.CurrentEnergy.Value = oldState.CurrentEnergy;
                newState.EnergyRewardTimerStart = oldState.EnergyRewardTimerStart;
                newState.MaxEnergy = oldState.MaxEnergy;
                newState.StartEnergyRefreshTime = oldState.StartEnergyRefreshTime;
                newState.TimeToGetEnergy = oldState.TimeToGetEnergy;
                saves[hashkey] = Serializer.Serialize(newState);
            }
            #endregion

            //add safe count to mailObjects
            #region mail module
            if (saves.ContainsKey(concretInterpretator.TypeToHashMap[typeof(MailStorageModule)]))
            {
                var hashkey = concretInterpretator.TypeToHashMap[typeof(MailStorageModule)];
                var oldState = Serializer.Deserialize<MailStorageObjectOld>(saves[hashkey]);
                var newState = new MailStorageObject
                {
                    MailObjects = new List<MailObject>()
                };

                // The new list keeps the old order. Each mail gets a new SafeInt for its count,
                // and its other fields are copied across.
                for (var i = 0; i < oldState.MailObjects.Count; i++)
                {
                    var mail = oldState.MailObjects[i];
                    var newObject = new MailObject
                    {
                        Count = new SafeInt()
                    };
                    newObject.Count.Value = mail.Count;
                    newObject.ItemId = mail.ItemId;
                    newObject.IsFromShop = mail.IsFromShop;
                    newObject.IsLootBox = mail.IsLootBox;
                    newObject.lifeTime = mail.lifeTime;
                    newObject.StartTime = mail.StartTime;

                    newState.MailObjects.Add(newObject);
                }
                saves[hashkey] = Serializer.Serialize(newState);
            }
            #endregion
        }
    }
}
