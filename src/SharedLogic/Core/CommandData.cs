using MessagePack;

namespace SharedLogic.Core
{
    /// <summary>
    /// A command code with its MessagePack-serialized arguments.
    /// </summary>
    [MessagePackObject]
    public class CommandData
    {
        [Key(0)]
        public int CommandId;
        [Key(1)]
        public byte[] Params;
    }
}
