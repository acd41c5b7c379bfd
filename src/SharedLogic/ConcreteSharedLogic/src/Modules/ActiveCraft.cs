/*
 * MessagePack record of one running craft: its result id and its start and end timestamps.
 */
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public sealed class ActiveCraft
    {
        [Key(0)]
        public string ResultId;

        [Key(1)]
        public long StartTimestamp;

        [Key(2)]
        public long EndTimestamp;
    }
}
