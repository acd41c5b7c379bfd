/*
 * MessagePack-serializable pair of a raw byte payload and an int hash, stored under integer keys 0
 * and 1.
 */
using MessagePack;

namespace Networking
{
    [MessagePackObject]
    public struct StructSaveData
    {
        [Key(0)]
        public byte[] DataByteArray { get; set; }
        
        [Key(1)]
        public int DataHash { get; set; }

        public StructSaveData(byte[] dataByteArray, int dataHash)
        {
            this.DataByteArray = dataByteArray;
            this.DataHash = dataHash;
        }
    }
}
