namespace Networking
{
    /// <summary>
    /// CommandProcessor.Flush fails pending handlers with 255, a value no reply carries.
    /// </summary>
    public enum ResponseStatus : byte
    {
        Success,
        BadToken,
        BadVersion,
        OtherGameStarted,
        ReceiptInProcess,
    }
}
