/*
 * Keeps the version of the stored save data. Migrate throws DeprecatedClientExcepton when the
 * stored version is newer than the code's CurrentVersion. It runs SavesMigrator on a non-empty
 * save set whose stored version differs, then always records CurrentVersion.
 */
using System.Collections.Concurrent;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class SavesMigrationModule : ModuleBase<SavesMigrationModuleState>
    {
        public SavesMigrationModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            if (State.Version > SharedLogic.CurrentVersion)
            {
                throw new DeprecatedClientExcepton();
            }
            // Example: stored version 2, current version 3 and non-empty saves migrate from 2.
            // Null or empty saves skip migration, but the stored version is still raised to 3. A
            // new state starts at version 0.
            if (saves != null && saves.Count > 0 && State.Version != SharedLogic.CurrentVersion)
            {
                SavesMigrator.Migrate(saves, State.Version);
            }
            
            State.Version = SharedLogic.CurrentVersion;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new SavesMigrationModuleState()
            {
                Version = 0
            };
        }
    }

    [MessagePackObject()]
    public class SavesMigrationModuleState
    {
        [Key(0)] public ushort Version;
    }    
}
