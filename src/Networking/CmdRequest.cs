/*
 * The request envelope sent for a command, serialized with MessagePack. Init fills every field
 * except Time, so the caller must set Time separately.
 */
using MessagePack;
using System;

namespace Networking
{
    [MessagePackObject]
    public struct CmdRequest
    {
        [Key(0)]
        public long Time;
        [Key(1)]
        public string Token;
        [Key(2)]
        public short Version;
        [Key(3)]
        public CommandsCodes Command;
        [Key(4)]
        public byte[] Data;

        /// <summary>
        /// One shared zero-length array, so a request built without data carries an empty payload
        /// instead of null.
        /// </summary>
        static byte[] _emptyArr = new byte[0];

        public void Init(CommandsCodes command, string token, short version, byte[] data = null)
        {
            Token = token;
            Version = version;
            Command = command;
            Data = data ?? _emptyArr;
        }
    }
}
