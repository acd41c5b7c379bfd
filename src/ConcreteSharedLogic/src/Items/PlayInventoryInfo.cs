/*
 * MessagePack wrapper that serializes a single game item storage under key zero.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;

namespace ConcreteSharedLogic.src.Items
{
    [MessagePackObject]
    public class PlayInventoryInfo
    {
        [Key(0)]
        public GameItemStorage Items;
    }
}
