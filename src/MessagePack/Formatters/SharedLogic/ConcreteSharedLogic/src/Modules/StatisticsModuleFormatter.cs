/*
 * Converts several module-state classes and several save-data classes to and from MessagePack,
 * with one formatter per type. Each class formatter writes its fields as an array with a fixed
 * position per field and reads them back by position. Serialize writes into a caller-supplied byte
 * buffer starting at an offset and returns the number of bytes written. Deserialize reports the
 * bytes it consumed through readSize, so an enclosing formatter can step past the value. Nested
 * dictionaries, lists and child objects are handed to formatters fetched from the resolver. Two
 * enum formatters store their values as a single byte-range integer instead of an array.
 */
using ConcreteSharedLogic.src.Items;
using MessagePack;
using MessagePack.Formatters;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using System;
using System.Collections.Generic;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules {
    /// <summary>
    /// Stores a StatisticElement as a one-slot array whose only slot holds the StaticticItem
    /// dictionary of int to int; nil handling and positional reading follow the same pattern as the
    /// other array-based formatters in this file.
    /// </summary>
    public sealed class StatisticElementFormatter : IMessagePackFormatter<StatisticElement>
    {
        public int Serialize(ref byte[] bytes, int offset, StatisticElement value, IFormatterResolver formatterResolver)
        {
            // A null instance becomes the single nil byte, which is why Deserialize checks for nil
            // before it tries to read an array header.
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            // num remembers where writing began, so the return value is the total bytes written,
            // header included, however many bytes the nested formatter produced.
            int num = offset;
            // The fixed header is one byte and its count is not range checked; MessagePack's
            // fixarray form only covers counts up to 15, so the slot count here must stay within
            // that.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws when the resolver has no formatter for the dictionary
            // type instead of returning null, so a resolver gap fails here rather than later.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, int>>(formatterResolver).Serialize(ref bytes, offset, value.StaticticItem, formatterResolver);
            return offset - num;
        }

        public StatisticElement Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil is encoded as one byte, so exactly one byte is reported as consumed.
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            // num2 is the element count actually stored, which can differ from the one slot
            // Serialize writes; readSize first holds the header length and is then reused for each
            // element's length.
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            Dictionary<int, int> @staticticItem = null;
            // Slot 0 is the dictionary and any further slots are skipped whole, so an array
            // written with extra trailing fields still reads; with zero slots the dictionary stays
            // null.
            for (int i = 0; i < num2; i++)
            {
                switch (i)
                {
                    case 0:
                        @staticticItem = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, int>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                // Advancing by each element's size keeps offset on the first byte of the next
                // element; for skipped slots ReadNextBlock supplies that size.
                offset += readSize;
            }
            // readSize is overwritten with the whole span consumed, from the header through the
            // last element, and that total is what the caller adds to its own offset.
            readSize = offset - num;
            return new StatisticElement {
                StaticticItem = @staticticItem
            };
        }
    }

    /// <summary>
    /// Writes a Statistic as a two-slot array of two dictionaries, one keyed by ActionType and one
    /// keyed by TemporaryStats.
    /// </summary>
    public sealed class StatisticFormatter : IMessagePackFormatter<Statistic>
    {
        public int Serialize(ref byte[] bytes, int offset, Statistic value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            // Slot order is fixed: 0 is StatisticDictionary and 1 is TemporaryStats, and the
            // switch in Deserialize must use the same indices.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // The StatisticElement values are written by the resolver's formatter for that type,
            // so each map value is itself encoded as a nested value inside the map.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<ActionType, StatisticElement>>(formatterResolver).Serialize(ref bytes, offset, value.StatisticDictionary, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<TemporaryStats, int>>(formatterResolver).Serialize(ref bytes, offset, value.TemporaryStats, formatterResolver);
            return offset - num;
        }

        public Statistic Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            Dictionary<ActionType, StatisticElement> statisticDictionary = null;
            Dictionary<TemporaryStats, int> temporaryStats = null;
            // Here the offset advance sits in the for clause, so every continue still moves past
            // the element just read; this behaves the same as the loop that breaks and then adds
            // readSize.
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        statisticDictionary = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<ActionType, StatisticElement>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        temporaryStats = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<TemporaryStats, int>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    // With a stored array of three slots, slot 2 lands here and is skipped; with
                    // only one slot, the loop ends early and temporaryStats stays null.
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            return new Statistic {
                StatisticDictionary = statisticDictionary,
                TemporaryStats = temporaryStats
            };
        }
    }

    /// <summary>
    /// Writes a StoragesModuleState as a one-slot array holding the map from int keys to
    /// GameItemStorage.
    /// </summary>
    public sealed class StoragesModuleStateFormatter : IMessagePackFormatter<StoragesModuleState>
    {
        public int Serialize(ref byte[] bytes, int offset, StoragesModuleState value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Both the map and each GameItemStorage value are encoded by formatters the resolver
            // returns, so a null Storages is handled by that dictionary formatter.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, GameItemStorage>>(formatterResolver).Serialize(ref bytes, offset, value.Storages, formatterResolver);
            return offset - num;
        }

        public StoragesModuleState Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Stays null when the stored array has zero slots.
            Dictionary<int, GameItemStorage> storages = null;
            for (int i = 0; i < num2; i++)
            {
                switch (i)
                {
                    case 0:
                        storages = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, GameItemStorage>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - num;
            return new StoragesModuleState {
                Storages = storages
            };
        }
    }

    /// <summary>
    /// Writes a TemporaryStats value as a bare MessagePack integer made from its byte cast rather
    /// than as an array, so it has no nil branch.
    /// </summary>
    public sealed class TemporaryStatsFormatter : IMessagePackFormatter<TemporaryStats>
    {
        public int Serialize(ref byte[] bytes, int offset, TemporaryStats value, IFormatterResolver formatterResolver)
        {
            // WriteByte uses one byte for values up to 127 and a two-byte uint8 form above that,
            // and it returns that length.
            return MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }

        public TemporaryStats Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // ReadByte reports the bytes it consumed through readSize, and the byte is cast
            // straight back to TemporaryStats.
            return (TemporaryStats)MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }

    /// <summary>
    /// Writes a TradeIslandModuleState as a three-slot array of two ints and a map from int to int.
    /// </summary>
    public sealed class TradeIslandModuleStateFormatter : IMessagePackFormatter<TradeIslandModuleState>
    {
        public int Serialize(ref byte[] bytes, int offset, TradeIslandModuleState value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            // The three slots are LastTradeIdHashName, LastTradeId and Rewards, in that order.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // WriteInt32 picks the shortest integer form, so with LastTradeIdHashName 5,
            // LastTradeId 300 and an empty Rewards map the header, 5, 300 and the map take 1, 1, 3
            // and 1 bytes, and Serialize returns 6.
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeIdHashName);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeId);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, int>>(formatterResolver).Serialize(ref bytes, offset, value.Rewards, formatterResolver);
            return offset - num;
        }

        public TradeIslandModuleState Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Both ints keep 0 when the stored array is shorter than the slot they belong to.
            int lastTradeIdHashName = 0;
            int lastTradeId = 0;
            Dictionary<int, int> rewards = null;
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 accepts the compact forms WriteInt32 produces and reports
                        // their length through readSize, so offset stays aligned whichever form
                        // was stored.
                        lastTradeIdHashName = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 1:
                        lastTradeId = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 2:
                        rewards = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<int, int>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        // Slots past index 2 are skipped unread, and readSize still advances
                        // offset past them.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            return new TradeIslandModuleState {
                LastTradeIdHashName = lastTradeIdHashName,
                LastTradeId = lastTradeId,
                Rewards = rewards
            };
        }
    }

    /// <summary>
    /// Writes a TutorialState as a two-slot array of the current step and a map from step to short.
    /// </summary>
    public sealed class TutorialStateFormatter : IMessagePackFormatter<TutorialState>
    {
        public int Serialize(ref byte[] bytes, int offset, TutorialState value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // CurrentStep goes through the resolver's TutorialStep formatter rather than a direct
            // byte write, so its encoding is whatever that formatter produces.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<TutorialStep>(formatterResolver).Serialize(ref bytes, offset, value.CurrentStep, formatterResolver);
            // ExtentedStepData maps steps to short values, and both its keys and its values are
            // encoded by formatters from the resolver.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<TutorialStep, short>>(formatterResolver).Serialize(ref bytes, offset, value.ExtentedStepData, formatterResolver);
            return offset - num;
        }

        public TutorialState Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // default(TutorialStep) is the enum's zero value, which is kept when slot 0 is absent.
            TutorialStep currentStep = default(TutorialStep);
            Dictionary<TutorialStep, short> extentedStepData = null;
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        // The step is read back through the same resolver lookup used for writing,
                        // so the read and write encodings match.
                        currentStep = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<TutorialStep>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        extentedStepData = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<Dictionary<TutorialStep, short>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            return new TutorialState {
                CurrentStep = currentStep,
                ExtentedStepData = extentedStepData
            };
        }
    }

    /// <summary>
    /// Writes a TutorialStep as a bare byte-range integer, the same way the TemporaryStats
    /// formatter does, with no array and no nil branch.
    /// </summary>
    public sealed class TutorialStepFormatter : IMessagePackFormatter<TutorialStep>
    {
        public int Serialize(ref byte[] bytes, int offset, TutorialStep value, IFormatterResolver formatterResolver)
        {
            // Values up to 127 take one byte, and values above that take two.
            return MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }

        public TutorialStep Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // Any stored byte is cast back to TutorialStep as it is.
            return (TutorialStep)MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }
}
namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData {
    /// <summary>
    /// Writes an EnergyOld as a six-slot array of energy counters and 64-bit time values.
    /// </summary>
    public sealed class EnergyOldFormatter : IMessagePackFormatter<EnergyOld>
    {
        public int Serialize(ref byte[] bytes, int offset, EnergyOld value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            // Slots 0 to 5 are CurrentEnergy, MaxEnergy, TimeToGetEnergy, StartEnergyRefreshTime,
            // EnergyRewardTimerStart and EnergyRewardCount, and the switch cases in Deserialize
            // must keep this order.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentEnergy);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.MaxEnergy);
            // WriteInt64 also shrinks small values, so a zero long takes one byte just like a zero
            // int.
            offset += MessagePackBinary.WriteInt64(ref bytes, offset, value.TimeToGetEnergy);
            offset += MessagePackBinary.WriteInt64(ref bytes, offset, value.StartEnergyRefreshTime);
            offset += MessagePackBinary.WriteInt64(ref bytes, offset, value.EnergyRewardTimerStart);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.EnergyRewardCount);
            return offset - num;
        }

        public EnergyOld Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Each field keeps 0 when the stored array ends before its slot.
            int currentEnergy = 0;
            int maxEnergy = 0;
            long timeToGetEnergy = 0;
            long startEnergyRefreshTime = 0;
            long energyRewardTimerStart = 0;
            int energyRewardCount = 0;
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        currentEnergy = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 1:
                        maxEnergy = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 2:
                        // Slots 2 to 4 are read with ReadInt64, matching the WriteInt64 calls that
                        // produced them.
                        timeToGetEnergy = MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 3:
                        startEnergyRefreshTime = MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 4:
                        energyRewardTimerStart = MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 5:
                        energyRewardCount = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    default:
                        // Slots past index 5 are skipped, so a longer stored array still yields
                        // the first six values.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            return new EnergyOld {
                CurrentEnergy = currentEnergy,
                MaxEnergy = maxEnergy,
                TimeToGetEnergy = timeToGetEnergy,
                StartEnergyRefreshTime = startEnergyRefreshTime,
                EnergyRewardTimerStart = energyRewardTimerStart,
                EnergyRewardCount = energyRewardCount
            };
        }
    }

    /// <summary>
    /// Writes a MailObjectOld as a six-slot array: item id string, count, two 64-bit times and two
    /// flags.
    /// </summary>
    public sealed class MailObjectOldFormatter : IMessagePackFormatter<MailObjectOld>
    {
        public int Serialize(ref byte[] bytes, int offset, MailObjectOld value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // ItemId goes through the resolver's string formatter, and the built-in MessagePack
            // string formatter writes nil for a null string.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.ItemId, formatterResolver);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.Count);
            offset += MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            // The lowercase lifeTime member is written in slot 3, between StartTime and
            // IsFromShop.
            offset += MessagePackBinary.WriteInt64(ref bytes, offset, value.lifeTime);
            // Each boolean is a single true or false byte.
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsFromShop);
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsLootBox);
            return offset - num;
        }

        public MailObjectOld Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // itemId stays null both when slot 0 is absent and when it holds nil.
            string itemId = null;
            int count = 0;
            long startTime = 0;
            long lifeTime = 0;
            bool isFromShop = false;
            bool isLootBox = false;
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        // The string formatter's readSize covers the string header and its
                        // payload, so the advance lands on the count in slot 1.
                        itemId = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        count = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 2:
                        startTime = MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 3:
                        lifeTime = MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 4:
                        isFromShop = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 5:
                        isLootBox = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            return new MailObjectOld {
                ItemId = itemId,
                Count = count,
                StartTime = startTime,
                lifeTime = lifeTime,
                IsFromShop = isFromShop,
                IsLootBox = isLootBox
            };
        }
    }

    /// <summary>
    /// Writes a MailStorageObjectOld as a one-slot array holding the list of MailObjectOld.
    /// </summary>
    public sealed class MailStorageObjectOldFormatter : IMessagePackFormatter<MailStorageObjectOld>
    {
        public int Serialize(ref byte[] bytes, int offset, MailStorageObjectOld value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Each list element is encoded by whatever formatter the resolver returns for
            // MailObjectOld, so the mail entries appear nested inside the list.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<List<MailObjectOld>>(formatterResolver).Serialize(ref bytes, offset, value.MailObjects, formatterResolver);
            return offset - num;
        }

        public MailStorageObjectOld Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Stays null when the stored array has zero slots.
            List<MailObjectOld> mailObjects = null;
            for (int i = 0; i < num2; i++)
            {
                switch (i)
                {
                    case 0:
                        mailObjects = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<List<MailObjectOld>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - num;
            return new MailStorageObjectOld {
                MailObjects = mailObjects
            };
        }
    }

    /// <summary>
    /// Writes a SkillpointsStateOld as a one-slot array holding an unsigned 32-bit value.
    /// </summary>
    public sealed class SkillpointsStateOldFormatter : IMessagePackFormatter<SkillpointsStateOld>
    {
        public int Serialize(ref byte[] bytes, int offset, SkillpointsStateOld value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // WriteUInt32 uses the shortest unsigned form; for example 100 takes one byte, while
            // 200 takes two, a uint8 marker followed by the value.
            offset += MessagePackBinary.WriteUInt32(ref bytes, offset, value.Value);
            return offset - num;
        }

        public SkillpointsStateOld Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // 0u is kept if the stored array has no slots.
            uint value = 0u;
            for (int i = 0; i < num2; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadUInt32 reports the length of whichever form it read, so the
                        // following offset add stays aligned.
                        value = MessagePackBinary.ReadUInt32(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            readSize = offset - num;
            return new SkillpointsStateOld {
                Value = value
            };
        }
    }

    /// <summary>
    /// Writes the IslandObjectOld nested in VersionFourMigrator as a five-slot array of id, alive
    /// flag, inventory id, death coordinates and an interacted flag.
    /// </summary>
    public sealed class VersionFourMigrator_IslandObjectOldFormatter : IMessagePackFormatter<VersionFourMigrator.IslandObjectOld>
    {
        public int Serialize(ref byte[] bytes, int offset, VersionFourMigrator.IslandObjectOld value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            int num = offset;
            // The five slots in order are Id, IsAlive, InventoryId, DieCoords and
            // AlreadyInteracted.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.Id);
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsAlive);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.InventoryId);
            // DieCoords is a reference type whose encoding, null included, is left to the
            // resolver's SharedVector3 formatter.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<SharedVector3>(formatterResolver).Serialize(ref bytes, offset, value.DieCoords, formatterResolver);
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.AlreadyInteracted);
            return offset - num;
        }

        public VersionFourMigrator.IslandObjectOld Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            int num = offset;
            int num2 = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            int id = 0;
            bool isAlive = false;
            int inventoryId = 0;
            // Null is kept when the stored array has fewer than four slots, and both flags then
            // stay false.
            SharedVector3 dieCoords = null;
            bool alreadyInteracted = false;
            for (int i = 0; i < num2; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        id = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 1:
                        isAlive = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 2:
                        inventoryId = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 3:
                        // The nested formatter's readSize spans the whole coordinate value, so
                        // slot 4 is read from the right place.
                        dieCoords = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<SharedVector3>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 4:
                        alreadyInteracted = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        continue;
                }
            }
            readSize = offset - num;
            // Fields are assigned only after the loop, so a shorter array yields an object whose
            // missing positions hold their defaults rather than raising an error.
            return new VersionFourMigrator.IslandObjectOld {
                Id = id,
                IsAlive = isAlive,
                InventoryId = inventoryId,
                DieCoords = dieCoords,
                AlreadyInteracted = alreadyInteracted
            };
        }
    }
}
