/*
 * Maps a runtime Type to a newly built MessagePack formatter for the fixed set of types listed in
 * lookup. The static constructor fills a Type-to-int dictionary once. GetFormatter looks the type
 * up and switches on the int to construct the matching formatter, returning it as object so that
 * GeneratedResolver can cast it to the formatter interface for that type. Keys 0 to 28 are closed
 * collection types served by the library's generic list, array and dictionary formatters; 29 to
 * 109 each get a dedicated formatter, and 110 covers object arrays. A type that isn't listed
 * yields null.
 */
using System;
using MessagePack;

#pragma warning disable 219
#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591

namespace MessagePack.Resolvers
{
    using System;

    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Maps each supported closed Type to the case number of its formatter. It is written only
        /// in the static constructor, and every later access is a read.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        /// <summary>
        /// The collection initializer calls Add for each pair, so a duplicate Type key would throw
        /// ArgumentException here. That error would surface as a TypeInitializationException, and
        /// every later GetFormatter call would fail as well.
        /// </summary>
        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity of 111 equals the number of entries, keys 0 to 110, so the table is
            // filled without resizing. Adding a type means adding both an entry here and a
            // matching case below.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(111)
            {
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>), 0 },
                {typeof(global::System.Collections.Generic.Dictionary<int, int>), 1 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainer[]), 2 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>), 3 },
                {typeof(global::System.Collections.Generic.List<int>), 4 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>), 5 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainer[]), 6 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region>), 7 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject>), 8 },
                {typeof(global::System.Collections.Generic.Dictionary<int, long>), 9 },
                {typeof(global::System.Collections.Generic.Dictionary<string, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandState>), 10 },
                {typeof(global::System.Collections.Generic.Dictionary<string, long>), 11 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>), 12 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>), 13 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject>), 14 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.QuestContainerObj>), 15 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>), 16 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.IslandObjectOld[]), 17 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld>), 18 },
                {typeof(global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld>>), 19 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>), 20 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>), 21 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>), 22 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.SpecialOffer>), 23 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>), 24 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>), 25 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>), 26 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>), 27 },
                {typeof(global::System.Collections.Concurrent.ConcurrentDictionary<int, byte[]>), 28 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.FabriqueState), 29 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType), 30 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType), 31 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats), 32 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep), 33 },
                {typeof(global::Networking.CommandsCodes), 34 },
                {typeof(global::Networking.ResponseStatus), 35 },
                {typeof(global::SharedLogic.CryptoData), 36 },
                {typeof(global::SharedLogic.SafeByte), 37 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack), 38 },
                {typeof(global::ConcreteSharedLogic.src.Items.GameItemStorage), 39 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState), 40 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.BrokenFabriquesState), 41 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainer), 42 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainers), 43 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState), 44 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft), 45 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState), 46 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.DailyRewardsState), 47 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.DebugState), 48 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState), 49 },
                {typeof(global::SharedLogic.SafeInt), 50 },
                {typeof(global::ConcreteSharedLogic.Modules.Energy), 51 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModuleState), 52 },
                {typeof(global::ConcreteSharedLogic.Modules.ExampleState), 53 },
                {typeof(global::SharedLogic.SafeFloat), 54 },
                {typeof(global::ConcreteSharedLogic.Modules.Experience), 55 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState), 56 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.FabriquesState), 57 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3), 58 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainer), 59 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainers), 60 },
                {typeof(global::ConcreteSharedLogic.Modules.Region), 61 },
                {typeof(global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj), 62 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject), 63 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandState), 64 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo), 65 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState), 66 },
                {typeof(global::ConcreteSharedLogic.src.Modules.TradeIteInfo), 67 },
                {typeof(global::ConcreteSharedLogic.src.Modules.TradeStateModule), 68 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState), 69 },
                {typeof(global::ConcreteSharedLogic.Modules.MailObject), 70 },
                {typeof(global::ConcreteSharedLogic.Modules.MailStorageObject), 71 },
                {typeof(global::SharedLogic.SafeLong), 72 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState), 73 },
                {typeof(global::ConcreteSharedLogic.src.Items.PlayInventoryInfo), 74 },
                {typeof(global::ConcreteSharedLogic.Modules.PlayerStats), 75 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState), 76 },
                {typeof(global::ConcreteSharedLogic.Modules.QuestContainerObj), 77 },
                {typeof(global::ConcreteSharedLogic.Modules.QuestContainer), 78 },
                {typeof(global::ConcreteSharedLogic.Modules.RaftTravelPositions), 79 },
                {typeof(global::ConcreteSharedLogic.Modules.RandomGenIsland), 80 },
                {typeof(global::ConcreteSharedLogic.Modules.RandomIslands), 81 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState), 82 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.IslandObjectOld), 83 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld), 84 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.IslandObjectStateOld), 85 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem), 86 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld), 87 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld), 88 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld), 89 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld), 90 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld), 91 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement), 92 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements), 93 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState), 94 },
                {typeof(global::ConcreteSharedLogic.Modules.SpecialOffer), 95 },
                {typeof(global::ConcreteSharedLogic.Modules.SpecialOfferObject), 96 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement), 97 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic), 98 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState), 99 },
                {typeof(global::ConcreteSharedLogic.Modules.TimeStorage), 100 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState), 101 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState), 102 },
                {typeof(global::Networking.CmdRegistrationData), 103 },
                {typeof(global::Networking.CmdRequest), 104 },
                {typeof(global::Networking.CmdResponse), 105 },
                {typeof(global::Networking.StructSaveData), 106 },
                {typeof(global::ConcreteSharedLogic.src.SaveDeltaStruct), 107 },
                {typeof(global::SharedLogic.Core.CommandData), 108 },
                {typeof(global::SharedLogic.Core.SaveData), 109 },
                {typeof(object[]), 110 },
            };
        }

        /// <summary>
        /// Works in two steps: the dictionary turns the Type into an int, and the switch turns the
        /// int into a formatter. The return type is object because each case builds a formatter for
        /// a different T. Each call allocates a new instance; caching is left to the caller, and
        /// GeneratedResolver calls this once per T.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // Matching is exact Type equality. typeof(List<long>) finds nothing even though
            // List<int> is key 4, and a subclass of a listed type also misses.
            // Dictionary.TryGetValue throws ArgumentNullException for a null t.
            if (!lookup.TryGetValue(t, out key))
            {
                // Null means the type isn't handled here, which lets a caller that chains
                // resolvers move on to the next one.
                return null;
            }

            // Cases follow the keys in lookup one for one. For example, typeof(Dictionary<int,
            // long>) gives key 9, and case 9 returns a DictionaryFormatter<int, long>.
            switch (key)
            {
                // ListFormatter writes only the list's shape. The resolver in use supplies the
                // item formatter, and this table provides GameItemsStack's under key 38.
                case 0: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>();
                case 1: return new global::MessagePack.Formatters.DictionaryFormatter<int, int>();
                // The array type BuildContainer[] and the element type BuildContainer are separate
                // keys (2 and 42), so each shape needs its own entry to be found.
                case 2: return new global::MessagePack.Formatters.ArrayFormatter<global::ConcreteSharedLogic.Modules.BuildContainer>();
                case 3: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>();
                // Only List<int> is listed; List<long> or List<short> would get null from this
                // helper.
                case 4: return new global::MessagePack.Formatters.ListFormatter<int>();
                case 5: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>();
                case 6: return new global::MessagePack.Formatters.ArrayFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainer>();
                case 7: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.Region>();
                case 8: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject>();
                // Dictionary<int, long> and Dictionary<string, long> (key 11) differ only in key
                // type, and a different key type is a different closed Type, so each needs its own
                // entry.
                case 9: return new global::MessagePack.Formatters.DictionaryFormatter<int, long>();
                case 10: return new global::MessagePack.Formatters.DictionaryFormatter<string, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandState>();
                // String keys are written through the string formatter that the resolver in use
                // provides for the key type.
                case 11: return new global::MessagePack.Formatters.DictionaryFormatter<string, long>();
                case 12: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>();
                // The outer formatter handles only the outer dictionary. Each inner
                // Dictionary<int, TradeIteInfo> value is written by the formatter the resolver
                // returns for that type, which this table lists under key 12, with TradeIteInfo
                // itself at key 67.
                case 13: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>();
                case 14: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.MailObject>();
                case 15: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.QuestContainerObj>();
                case 16: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>();
                // The array of IslandObjectOld is key 17 and its element type is key 83; both are
                // needed to serialize the array through this table.
                case 17: return new global::MessagePack.Formatters.ArrayFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.IslandObjectOld>();
                case 18: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld>();
                // Same nesting as case 13: the string-keyed outer dictionary holds inner
                // Dictionary<int, SphereInfoOld> values, and those values resolve through key 18
                // and then key 84.
                case 19: return new global::MessagePack.Formatters.DictionaryFormatter<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld>>();
                // The key type EquipType has its own entry, key 30, and the value type
                // WithDurabilitySerializedItem has key 86. The dictionary formatter uses both for
                // each pair.
                case 20: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>();
                case 21: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>();
                case 22: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>();
                case 23: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.SpecialOffer>();
                // Pairs pull in two more entries: ActionType (key 31) for keys and
                // StatisticElement (key 97) for values.
                case 24: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>();
                // TemporaryStats keys resolve through key 32; the int values use the resolver's
                // int formatter.
                case 25: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>();
                case 26: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>();
                // Values are written as short; TutorialStep keys resolve through key 33.
                case 27: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>();
                // ConcurrentDictionary has its own formatter type. A plain Dictionary<int, byte[]>
                // isn't listed and would get null here.
                case 28: return new global::MessagePack.Formatters.ConcurrentDictionaryFormatter<int, byte[]>();
                // From here to case 109 each type has a dedicated formatter. Its namespace is the
                // type's namespace placed under MessagePack.Formatters, with Formatter appended to
                // the type name.
                case 29: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.FabriqueStateFormatter();
                case 30: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EquipTypeFormatter();
                case 31: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ActionTypeFormatter();
                case 32: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStatsFormatter();
                case 33: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStepFormatter();
                // The two Networking entries (34 and 35) work like those above, with formatters
                // under MessagePack.Formatters.Networking.
                case 34: return new global::MessagePack.Formatters.Networking.CommandsCodesFormatter();
                case 35: return new global::MessagePack.Formatters.Networking.ResponseStatusFormatter();
                case 36: return new global::MessagePack.Formatters.SharedLogic.CryptoDataFormatter();
                // SafeByte, SafeInt (50), SafeFloat (54) and SafeLong (72) each get a dedicated
                // formatter and are not handled as plain numbers.
                case 37: return new global::MessagePack.Formatters.SharedLogic.SafeByteFormatter();
                case 38: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.Items.GameItemsStackFormatter();
                case 39: return new global::MessagePack.Formatters.ConcreteSharedLogic.src.Items.GameItemStorageFormatter();
                case 40: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleStateFormatter();
                case 41: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.BrokenFabriquesStateFormatter();
                case 42: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.BuildContainerFormatter();
                case 43: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.BuildContainersFormatter();
                case 44: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.RecipeStateFormatter();
                case 45: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraftFormatter();
                case 46: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.CraftStateFormatter();
                case 47: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.DailyRewardsStateFormatter();
                case 48: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.DebugStateFormatter();
                case 49: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.DropStateFormatter();
                case 50: return new global::MessagePack.Formatters.SharedLogic.SafeIntFormatter();
                case 51: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.EnergyFormatter();
                case 52: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModuleStateFormatter();
                case 53: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.ExampleStateFormatter();
                case 54: return new global::MessagePack.Formatters.SharedLogic.SafeFloatFormatter();
                case 55: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.ExperienceFormatter();
                // ConcreteFabriqueState also appears as the value type of key 5's dictionary, so
                // that dictionary relies on this entry for its values.
                case 56: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueStateFormatter();
                case 57: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.FabriquesStateFormatter();
                case 58: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3Formatter();
                case 59: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.FurnitureContainerFormatter();
                case 60: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.FurnitureContainersFormatter();
                case 61: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.RegionFormatter();
                case 62: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.GlobalMapRegionModuleObjFormatter();
                // IslandObject is also the value type in key 8's dictionary, and IslandState (key
                // 64) is the value type in key 10's.
                case 63: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectFormatter();
                case 64: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.IslandStateFormatter();
                case 65: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfoFormatter();
                case 66: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectStateFormatter();
                case 67: return new global::MessagePack.Formatters.ConcreteSharedLogic.src.Modules.TradeIteInfoFormatter();
                case 68: return new global::MessagePack.Formatters.ConcreteSharedLogic.src.Modules.TradeStateModuleFormatter();
                case 69: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EmptyStateFormatter();
                case 70: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.MailObjectFormatter();
                case 71: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.MailStorageObjectFormatter();
                case 72: return new global::MessagePack.Formatters.SharedLogic.SafeLongFormatter();
                case 73: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleStateFormatter();
                case 74: return new global::MessagePack.Formatters.ConcreteSharedLogic.src.Items.PlayInventoryInfoFormatter();
                case 75: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.PlayerStatsFormatter();
                case 76: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionStateFormatter();
                case 77: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.QuestContainerObjFormatter();
                case 78: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.QuestContainerFormatter();
                case 79: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.RaftTravelPositionsFormatter();
                case 80: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.RandomGenIslandFormatter();
                case 81: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.RandomIslandsFormatter();
                case 82: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleStateFormatter();
                // For a nested type such as VersionFourMigrator.IslandObjectOld, the formatter
                // name joins the outer and inner type names with an underscore. Cases 84 to 87 use
                // the same pattern.
                case 83: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator_IslandObjectOldFormatter();
                case 84: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator_SphereInfoOldFormatter();
                case 85: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator_IslandObjectStateOldFormatter();
                case 86: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator_WithDurabilitySerializedItemFormatter();
                case 87: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator_EquipmentModuleStateOldFormatter();
                // Cases 88 to 91 cover types directly in SavesMigrationsData, which is not a
                // nested class, so their formatter names carry no prefix.
                case 88: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOldFormatter();
                case 89: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOldFormatter();
                case 90: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOldFormatter();
                case 91: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOldFormatter();
                case 92: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ShopElementFormatter();
                case 93: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElementsFormatter();
                case 94: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsStateFormatter();
                case 95: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.SpecialOfferFormatter();
                case 96: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.SpecialOfferObjectFormatter();
                case 97: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElementFormatter();
                case 98: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticFormatter();
                case 99: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleStateFormatter();
                // TimeStorage is the only entry here under ConcreteSharedLogic.Modules between two
                // SharedLogic entries; its formatter namespace follows that shorter namespace.
                case 100: return new global::MessagePack.Formatters.ConcreteSharedLogic.Modules.TimeStorageFormatter();
                case 101: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleStateFormatter();
                case 102: return new global::MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStateFormatter();
                case 103: return new global::MessagePack.Formatters.Networking.CmdRegistrationDataFormatter();
                // CmdRequest and CmdResponse (105) each have a dedicated formatter under the
                // Networking formatter namespace, next to CmdRegistrationData (103).
                case 104: return new global::MessagePack.Formatters.Networking.CmdRequestFormatter();
                case 105: return new global::MessagePack.Formatters.Networking.CmdResponseFormatter();
                // StructSaveData is under Networking, while SaveData (109) is under
                // SharedLogic.Core; they are distinct types with distinct formatters.
                case 106: return new global::MessagePack.Formatters.Networking.StructSaveDataFormatter();
                case 107: return new global::MessagePack.Formatters.ConcreteSharedLogic.src.SaveDeltaStructFormatter();
                // CommandData and SaveData (109) are the two SharedLogic.Core types in the table.
                case 108: return new global::MessagePack.Formatters.SharedLogic.Core.CommandDataFormatter();
                case 109: return new global::MessagePack.Formatters.SharedLogic.Core.SaveDataFormatter();
                // A command's arguments travel as an object array (ProcessCommand).
                case 110: return new global::MessagePack.Formatters.ArrayFormatter<object>();
                // Reached only for a key that lookup holds without a matching case. The caller
                // then sees null, the same result as for an unknown type.
                default: return null;
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 612
#pragma warning restore 618
#pragma warning restore 219
#pragma warning restore 8981
