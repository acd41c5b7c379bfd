using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Responsible for converting usable structures to byte arrays and vise-versa
/// </summary>
public static class NetworkConversions
{
    public static readonly bool IsLittLeEndian;

    static NetworkConversions()
    {
        IsLittLeEndian = BitConverter.IsLittleEndian;
    }

    /// <summary>
    /// Reverses the bytes of each public field in place, which flips that field between little- and
    /// big-endian order. Offsets come from the marshalled layout, so T's fields must be blittable
    /// primitives.
    /// </summary>
    private static void RespectEndianness(Type type, byte[] data)
    {
        type.GetFields().ToList().ForEach(f => Array.Reverse(data, Marshal.OffsetOf(type, f.Name).ToInt32(), Marshal.SizeOf(f.FieldType)));
    }

    /// <summary>
    /// Converts a byte array to specified structure
    /// </summary>
    /// <typeparam name="T">Structure</typeparam>
    /// <param name="rawData">Byte array</param>
    /// <returns>Converted structure</returns>
    public static T BytesToStruct<T>(byte[] rawData) where T : struct
    {
        // This mutates rawData in place. The caller's buffer comes back byte-swapped on
        // little-endian hosts.
        if (IsLittLeEndian)
        {
            RespectEndianness(typeof(T), rawData);
        }

        // The array is pinned so the GC cannot move it while PtrToStructure reads from its
        // address. The handle is always freed.
        var handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
        try
        {
            return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
        }
        finally
        {
            handle.Free();
        }
    }

    /// <summary>
    /// Converts a structure to it's byte array representation
    /// </summary>
    /// <typeparam name="T">Data type</typeparam>
    /// <param name="data">Data</param>
    /// <returns>Data converted into a byte array</returns>

    public static byte[] StructToBytes<T>(T data) where T : struct
    {
        // The buffer is sized to the marshalled size of T, which may differ from its managed size.
        var rawData = new byte[Marshal.SizeOf(data)];

        var handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
        try
        {
            var rawDataPtr = handle.AddrOfPinnedObject();
            Marshal.StructureToPtr(data, rawDataPtr, false);
        }
        finally
        {
            handle.Free();
        }

        // The swap runs after marshalling, so fields are sent in big-endian (network) order.
        if (IsLittLeEndian)
        {
            RespectEndianness(typeof(T), rawData);
        }
        return rawData;
    }
}
