/*
 * MessagePack layouts of earlier save data for energy, mail and skill points. Each field's Key
 * number fixes its position in the serialized array, so keys must not be renumbered or reused, or
 * existing bytes would land in the wrong fields. SkillpointsStateOld holds a plain uint where
 * SkillpointsState now holds a SafeInt.
 */
using System.Collections.Generic;
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    [MessagePackObject]
    public class EnergyOld
    {
        [Key(0)]
        public int CurrentEnergy;
        [Key(1)]
        public int MaxEnergy;
        [Key(2)]
        public long TimeToGetEnergy;
        [Key(3)]
        public long StartEnergyRefreshTime;
        [Key(4)]
        public long EnergyRewardTimerStart;
        [Key(5)]
        public int EnergyRewardCount;
    }
    [MessagePackObject]
    public class MailStorageObjectOld
    {
        [Key(0)]
        public List<MailObjectOld> MailObjects;
    }

    [MessagePackObject]
    public class MailObjectOld
    {
        [Key(0)]
        public string ItemId;
        [Key(1)]
        public int Count;
        [Key(2)]
        public long StartTime;
        [Key(3)]
        public long lifeTime;
        [Key(4)]
        public bool IsFromShop;
        [Key(5)]
        public bool IsLootBox;
    }

    [MessagePackObject]
    public sealed class SkillpointsStateOld
    {
        [Key(0)]
        public uint Value;
    }
}
