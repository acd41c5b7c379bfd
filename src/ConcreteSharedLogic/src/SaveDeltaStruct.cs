/*
 * MessagePack save patch record: patch bytes, their own hash, and the base save's hash.
 */
using MessagePack;
using SharedLogic.Extensions;

namespace ConcreteSharedLogic.src
{
    [MessagePackObject]
    public class SaveDeltaStruct
    {
        [Key(0)]
        public int OwnHash;
        [Key(1)]
        public int HashAppliedTo;
        [Key(2)]
        public byte[] Data;
    }
}
