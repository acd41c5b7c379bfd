/*
 * Updates a dictionary of serialized module saves in place by running, in ascending order, each
 * migrator whose threshold is above the saved version, and then forces a garbage collection.
 * Example: savedVersion 3 runs only the version four and version five migrators.
 */
using System;
using System.Collections.Concurrent;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public class SavesMigrator
    {
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves, ushort savedVersion)
        {
            if (savedVersion < 1)
            {
                VersionOneMigrator.Migrate(saves);
            }

            if (savedVersion < 2)
            {
                VersionTwoMigrator.Migrate(saves);
            }

            if (savedVersion < 4)
            {
                VersionFourMigrator.Migrate(saves); 
            }
            
            if (savedVersion < 5)
            {
                VersionFiveMigrator.Migrate(saves);
            }
            
            GC.Collect();
        }
    }
}
