/*
 * Command ids sent as one byte: LoadData is 0 and SaveData is 1.
 */
namespace Networking
{
    public enum CommandsCodes : byte
    {
        LoadData,
        SaveData,
    }
}
