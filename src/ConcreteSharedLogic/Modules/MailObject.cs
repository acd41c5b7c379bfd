/*
 * MessagePack record for one mail entry: item id, count, start timestamp, lifetime in seconds, and
 * shop and lootbox flags.
 */
using MessagePack;
using SharedLogic;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class MailObject
    {
        [Key(0)] public string ItemId;
        [Key(1)] public SafeInt Count;
        [Key(2)] public long StartTime;
        [Key(3)] public long lifeTime;
        [Key(4)] public bool IsFromShop;
        [Key(5)] public bool IsLootBox;
    }
}
