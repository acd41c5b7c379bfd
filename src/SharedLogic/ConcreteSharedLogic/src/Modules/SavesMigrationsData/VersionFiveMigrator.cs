/*
 * Reads the tutorial save, found by the TutorialModule type hash, and leaves the dictionary
 * untouched when that entry is absent. If the tutorial step is not Completed, every saved entry is
 * dropped. Otherwise the tutorial entry is rewritten from a new TutorialState that carries the
 * same step and counter map.
 */
using System.Collections.Concurrent;
using static ConcreteSharedLogic.ConcreteSLCreater;
using ConcreteSharedLogic.Modules;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public class VersionFiveMigrator
    {
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            if (saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(TutorialModule)]))
            {
                var key = ConcretHashMaps.TypeToHashMap[typeof(TutorialModule)]; 
                var oldTutorial = Serializer.Deserialize<TutorialState>(saves[key]);
                var newTutorial  = new TutorialState
                {
                    CurrentStep = oldTutorial.CurrentStep,
                    ExtentedStepData = oldTutorial.ExtentedStepData
                };
                
                if (oldTutorial.CurrentStep != TutorialStep.Completed)
                {
                    saves.Clear();
                    Debug.Log("$$$$$$$$$$$$$$$$$$$$ MIGRATION");
                    return;
                }

                saves[key] = Serializer.Serialize(newTutorial);
            }
        }
    }
}
