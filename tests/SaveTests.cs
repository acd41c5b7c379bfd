/*
 * Checks that shared logic survives being serialized and rebuilt, and that saves from older
 * versions are migrated on load. A save is a serialized dictionary from each module type's hash to
 * that module's serialized state. LoadOldSave builds such a dictionary by hand, records the old
 * version in the migration module's entry and passes the bytes to CreateNewSharedLogic. The
 * asserts then read the modules that were built from the migrated states, using the old state
 * layouts that the migrator classes declare.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ANewGameIsSavedAndLoadedBackWithTheSameContent()
        {
            var core = ConcreteSLCreater.CreateNewSharedLogic();
            // Getting every concrete module type first creates each one, so all of them are
            // written into the save.
            foreach (var type in ConcreteSLCreater.ConcreteLogicTypes)
            {
                core.Get(type);
            }
            core.Get<MoneyModule>().AddMoney(250);
            core.Get<StatisticModule>().StoreStatitic(ActionType.SessionCount, "session", 3);
            core.Get<PlayerStatsModule>().ChangeName("Tester");
            // Refreshes SerializedState from the modules, so the save carries the three changes
            // made above.
            core.UpdateSerializedState();

            var loaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerializedState);

            Assert.Equal(core.Get<MoneyModule>().GetMoneyAmount(), loaded.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(3, loaded.Get<StatisticModule>().GetStatisticCount(ActionType.SessionCount, "session"));
            Assert.Equal("Tester", loaded.Get<PlayerStatsModule>().GetName());
            Assert.Equal(core.Get<PlayerInventoryModule>().GetAllElements().Count, loaded.Get<PlayerInventoryModule>().GetAllElements().Count);
            // Serializing the loaded copy again must not throw.
            loaded.UpdateSerializedState();
        }

        [Fact]
        public void ASaveHookMayBringInAModuleNotCreatedYet()
        {
            var core = ConcreteSLCreater.CreateNewSharedLogic();
            // Only a few modules exist at this point, yet the island exit recorded here must still
            // reach the loaded copy.
            core.Get<IslandObjectsModule>().ExitIsland("HomeLocation");

            core.UpdateSerializedState();

            var loaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerializedState);
            Assert.True(loaded.Get<IslandObjectsModule>().IsFirstIslandExitted());
        }

        private static int Hash<T>()
        {
            // The indexer throws KeyNotFoundException if the type has no registered hash.
            return ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(T)];
        }

        private static SharedLogicCore LoadOldSave(ushort version, Dictionary<int, byte[]> modules)
        {
            // Copies the caller's module states. The migration module's entry then sets the
            // version the loader treats the save as coming from.
            var saves = new ConcurrentDictionary<int, byte[]>(modules);
            saves[Hash<SavesMigrationModule>()] = Serializer.Serialize(new SavesMigrationModuleState { Version = version });
            return ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(saves));
        }

        [Fact]
        public void AVersionZeroSaveMovesTheOldEquipmentSlotsIntoPlace()
        {
            // The version 0 layout keeps the weapon separate in MainWeapon and the bag only as an
            // id in BugSlot. After loading, the pistol is in the weapon slot with durability 30,
            // the bag id is in the bag slot and the helm stays in place.
            var bag = new VersionOneMigrator.WithDurabilitySerializedItem { Id = "bag_small" };
            var old = new VersionOneMigrator.EquipmentModuleStateOld
            {
                Equips = new Dictionary<EquipType, VersionOneMigrator.WithDurabilitySerializedItem>
                {
                    { EquipType.helm, new VersionOneMigrator.WithDurabilitySerializedItem { Id = "armor_hat_copper", Durability = 7 } }
                },
                MainWeapon = new VersionOneMigrator.WithDurabilitySerializedItem { Id = "firearm_handmade_pistol_iron", Durability = 30 },
                BugSlot = bag.Id
            };

            var core = LoadOldSave(0, new Dictionary<int, byte[]> { { Hash<EquipmentModule>(), Serializer.Serialize(old) } });

            var equipment = core.Get<EquipmentModule>().GetInfo();
            Assert.Equal("firearm_handmade_pistol_iron", equipment.GetEquip(EquipType.weapon).ItemId);
            Assert.Equal(30, equipment.GetEquip(EquipType.weapon).Durability);
            Assert.Equal("bag_small", equipment.GetEquip(EquipType.bag).ItemId);
            Assert.Equal("armor_hat_copper", equipment.GetEquip(EquipType.helm).ItemId);
        }

        [Fact]
        public void AVersionOneSaveKeepsSkillpointsEnergyAndMail()
        {
            // Old layout states for three modules. After migration they read back as 42 skill
            // points, 17 energy and one mail item of count 4.
            var mail = new MailStorageObjectOld { MailObjects = new List<MailObjectOld> { new MailObjectOld { ItemId = "res_wood", Count = 4, lifeTime = 100000 } } };
            var core = LoadOldSave(1, new Dictionary<int, byte[]>
            {
                { Hash<SkillpointsModule>(), Serializer.Serialize(new SkillpointsStateOld { Value = 42 }) },
                { Hash<EnergyModule>(), Serializer.Serialize(new EnergyOld { CurrentEnergy = 17, MaxEnergy = 40, TimeToGetEnergy = 3600000, StartEnergyRefreshTime = SharedTime.GetTimestamp() }) },
                { Hash<MailStorageModule>(), Serializer.Serialize(mail) }
            });

            // GetPoints returns an unsigned value, hence the literal 42u.
            Assert.Equal(42u, core.Get<SkillpointsModule>().GetPoints());
            Assert.Equal(17, core.Get<EnergyModule>().GetCurrentEnergy());
            var mailObject = Assert.Single(core.Get<MailStorageModule>().GetAllItems());
            Assert.Equal(4, mailObject.Count.Value);
        }

        [Fact]
        public void AVersionThreeSaveDropsTheStoragesOfOldIslandObjects()
        {
            // Island object 1 refers to storage 5, while storage 6 belongs to no island object.
            // Loading this version 3 save removes storage 5 and keeps storage 6.
            var oldIslands = new VersionFourMigrator.IslandObjectStateOld
            {
                CurrentIsland = "region1_home",
                FirstIslandExited = true,
                TimeStamps = new Dictionary<string, long>(),
                Info = new Dictionary<string, Dictionary<int, VersionFourMigrator.SphereInfoOld>>
                {
                    { "HomeLocation", new Dictionary<int, VersionFourMigrator.SphereInfoOld> { { 0, new VersionFourMigrator.SphereInfoOld { IslandObjects = new[] { new VersionFourMigrator.IslandObjectOld { Id = 1, InventoryId = 5 } } } } } }
                }
            };
            var storages = new StoragesModuleState { Storages = new Dictionary<int, GameItemStorage> { { 5, new GameItemStorage { MaxCapacity = 3 } }, { 6, new GameItemStorage { MaxCapacity = 3 } } } };

            var core = LoadOldSave(3, new Dictionary<int, byte[]>
            {
                { Hash<IslandObjectsModule>(), Serializer.Serialize(oldIslands) },
                { Hash<StoragesModule>(), Serializer.Serialize(storages) }
            });

            Assert.True(core.Get<IslandObjectsModule>().IsFirstIslandExitted());
            Assert.Throws<KeyNotFoundException>(() => core.Get<StoragesModule>().GetById(5));
            Assert.NotNull(core.Get<StoragesModule>().GetById(6));
        }

        [Fact]
        public void AVersionFourSaveIsWipedUnlessItsTutorialWasCompleted()
        {
            // The 999 coins let a wiped save be told apart from a kept one.
            var money = new MoneyModuleState { AmountOfMoney = new SafeLong() };
            money.AmountOfMoney.Value = 999;
            byte[] Tutorial(TutorialStep step) => Serializer.Serialize(new TutorialState { CurrentStep = step, ExtentedStepData = new Dictionary<TutorialStep, short>() });

            // The same money state is paired with two tutorial steps. Completed keeps the save,
            // while Chop resets it, so its money is no longer 999.
            var completed = LoadOldSave(4, new Dictionary<int, byte[]> { { Hash<TutorialModule>(), Tutorial(TutorialStep.Completed) }, { Hash<MoneyModule>(), Serializer.Serialize(money) } });
            var unfinished = LoadOldSave(4, new Dictionary<int, byte[]> { { Hash<TutorialModule>(), Tutorial(TutorialStep.Chop) }, { Hash<MoneyModule>(), Serializer.Serialize(money) } });

            Assert.True(completed.Get<TutorialModule>().IsTutorialCompleted());
            Assert.Equal(999, completed.Get<MoneyModule>().GetMoneyAmount());
            Assert.False(unfinished.Get<TutorialModule>().IsTutorialCompleted());
            Assert.NotEqual(999, unfinished.Get<MoneyModule>().GetMoneyAmount());
        }
    }
}
