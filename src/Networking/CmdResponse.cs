using MessagePack;

namespace Networking
{
    /// <summary>
    /// The server's reply to a CmdRequest; Time repeats the request's Time, which CommandProcessor
    /// uses as the request id.
    /// </summary>
    [MessagePackObject]
    public struct CmdResponse
    {
        [Key(0)]
        public long Time;
        [Key(1)]
        public CommandsCodes Command;
        [Key(2)]
        public ResponseStatus Status;
        [Key(3)]
        public byte[] Data;
    }
}
