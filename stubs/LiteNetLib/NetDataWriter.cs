// Stand-in for LiteNetLib 0.7's LiteNetLib.Utils: the writer hands on to LiteNetLib 2.1.5's, the reader
// holds a received payload.
extern alias LiteNetLib2;
using Lnl = LiteNetLib2::LiteNetLib;

namespace LiteNetLib.Utils
{
    public class NetDataWriter
    {
        internal readonly Lnl.Utils.NetDataWriter Writer = new Lnl.Utils.NetDataWriter();

        public void Put(byte[] data)
        {
            Writer.Put(data);
        }

        public void Reset()
        {
            Writer.Reset();
        }
    }

    public class NetDataReader
    {
        internal NetDataReader(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
