/*
 * Converts between integers and big-endian byte arrays, and reads fields from a larger buffer at
 * an offset. The Get...FromBytes helpers copy a fixed-size slice starting at the offset and pass
 * it to the matching BytesTo... method. GetShortStringFromBytes instead reads a one-byte length
 * prefix followed by that many UTF-8 bytes, and advances the caller's offset past both.
 */
using System;
using System.Text;

public static class ConversionRules
{
    // Convert a long into byte[] array.
    public static byte[] LongToBytes(Int64 l)
    {
        byte[] buffer = new byte[8];
        // Filling from the last index backwards puts the most significant byte first: 0x0102 gives
        // 00 00 00 00 00 00 01 02.
        for (int i = 7; i >= 0; i--)
        {
            buffer[i] = (byte)(l & 0xFF);
            l = l >> 8;
        }

        return buffer;
    }

    public static Int64 BytesToLong(byte[] b)
    {
        Int64 result = 0;
        // Each step shifts the result left by one byte and ORs in the next one, so the first array
        // byte becomes the most significant. Only the first eight bytes are read.
        for (int i = 0; i < 8; i++)
        {
            result <<= 8;
            result |= (Int64)(b[i] & 0xFF);
        }

        return result;
    }

    public static byte[] IntToBytes(int l)
    {
        byte[] buffer = new byte[4];
        for (int i = 3; i >= 0; i--)
        {
            buffer[i] = (byte)(l & 0xFF);
            l = l >> 8;
        }

        return buffer;
    }

    public static int BytesToInt(byte[] b)
    {
        int result = 0;
        for (int i = 0; i < 4; i++)
        {
            result <<= 8;
            result |= (int)(b[i] & 0xFF);
        }

        return result;
    }

    public static byte[] ShortToBytes(Int16 l)
    {
        byte[] buffer = new byte[2];
        for (int i = 1; i >= 0; i--)
        {
            buffer[i] = (byte)(l & 0xFF);
            l = (Int16)(l >> 8);
        }

        return buffer;
    }

    public static Int16 BytesToShort(byte[] b)
    {
        short result = 0;
        for (int i = 0; i < 2; i++)
        {
            result <<= 8;
            // The shift works in int and the compound assignment narrows back to short, so the
            // bytes FF FF give -1.
            result |= (short)(b[i] & 0xFF);
        }

        return result;
    }

    public static int GetIntFromBytes(byte[] arrBytes, int offset)
    {
        var IntBytes = new byte[4];

        for (var i = 0; i < IntBytes.Length; i++)
        {
            // Throws IndexOutOfRangeException when fewer than four bytes remain after the offset.
            IntBytes[i] = arrBytes[i + offset];
        }

        return BytesToInt(IntBytes);
    }

    public static Int16 GetShortFromBytes(byte[] arrBytes, int offset)
    {
        var ShortBytes = new byte[2];

        for (var i = 0; i < ShortBytes.Length; i++)
        {
            ShortBytes[i] = arrBytes[i + offset];
        }

        return BytesToShort(ShortBytes);
    }

    public static Int64 GetLongFromBytes(byte[] arrBytes, int offset)
    {
        var LongBytes = new byte[8];

        for (var i = 0; i < LongBytes.Length; i++)
        {
            LongBytes[i] = arrBytes[i + offset];
        }

        return BytesToLong(LongBytes);
    }

    public static String GetShortStringFromBytes(byte[] arrBytes, ref int offset)
    {
        // The length is a single byte, so this format holds at most 255 bytes of string data.
        byte shortStringLength = arrBytes[offset]; //get next byte for string byte count
        ++offset; //increment read offset by one byte

        var shortStringArr = new byte[shortStringLength];

        for (var i = 0; i < shortStringLength; i++)
        {
            shortStringArr[i] = arrBytes[i + offset];
        }

        // Because offset is passed by ref, consecutive calls walk through the buffer. A length
        // byte of 3 at offset 10 reads bytes 11 to 13 and leaves offset at 14.
        offset += shortStringLength; //increment read offset by string byte count

        return System.Text.Encoding.UTF8.GetString(shortStringArr);
    }
}
