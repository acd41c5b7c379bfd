/*
 * MessagePack record of three debug integer ids, stored under keys 0 to 2.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using MessagePack;

    [MessagePackObject]
    public class DebugState
    {
        [Key(0)]
        public int DebugBoxId;

        [Key(1)]
        public int DebugOvenId;

        [Key(2)]
        public int DebugFactorieId;
    }
}
