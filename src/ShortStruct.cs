using System.Runtime.InteropServices;

/// <summary>
/// A short laid out for NetworkConversions, which writes it in network byte order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct ShortStruct
{
    public short Value;
}
