/*
 * Serializes a cross-promo request into a length-prefixed message. The message holds a short total
 * size, one byte each for version, command and application id, then a short byte count and the
 * BannerID in big-endian UTF-16.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

#region CrossPromoRequestStruct

[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct CrossPromoRequestStruct
{
    public int VersionNum;
    public byte CmdType;
    public int ApplicationID;

    public string BannerID;

    public byte[] CreateData()
    {
        // GetBuffer hands back the stream's internal array, which is sized by the capacity
        // computed in CreateMemoryStream.
        return CreateMemoryStream().GetBuffer();
    }

    public MemoryStream CreateMemoryStream()
    {
        byte[] arrBannerID = System.Text.Encoding.BigEndianUnicode.GetBytes(BannerID);
        // The size counts two shorts, three single bytes and the banner bytes. With a two-byte
        // ShortStruct, a 4-character BannerID gives 2 + 3 + 8 + 2 = 15.
        var MemoryStreamSize = Marshal.SizeOf(typeof(ShortStruct)) +
                               Marshal.SizeOf(typeof(byte)) * 3 + arrBannerID.Length +
                               Marshal.SizeOf(typeof(ShortStruct));

        var writeStream = new MemoryStream(MemoryStreamSize);

        ShortStruct msgSize = new ShortStruct();
        msgSize.Value = (short) MemoryStreamSize;

        writeStream.Write(NetworkConversions.StructToBytes(msgSize), 0, Marshal.SizeOf(typeof(ShortStruct)));
        // VersionNum and ApplicationID are cast to byte, so only their low eight bits are written.
        writeStream.WriteByte((byte) VersionNum);
        writeStream.WriteByte(CmdType);

        writeStream.WriteByte((byte) ApplicationID);

        ShortStruct strSize = new ShortStruct();
        strSize.Value = (short)arrBannerID.Length;
        writeStream.Write(NetworkConversions.StructToBytes(strSize), 0, Marshal.SizeOf(typeof(ShortStruct)));
        writeStream.Write(arrBannerID, 0, arrBannerID.Length);

        return writeStream;
    }
}

#endregion
