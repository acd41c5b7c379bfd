/*
 * Registers a MessagePack formatter for each networking type, and each one inherits
 * DynamicFormatter's Serialize and Deserialize unchanged.
 */
namespace MessagePack.Formatters.Networking
{
    /// <summary>
    /// CommandsCodes and ResponseStatus are enums, so their two formatters go through
    /// DynamicEnumResolver and write the underlying number, not a key array.
    /// </summary>
    public sealed class CommandsCodesFormatter : DynamicFormatter<global::Networking.CommandsCodes>
    {
    }

    public sealed class ResponseStatusFormatter : DynamicFormatter<global::Networking.ResponseStatus>
    {
    }

    public sealed class CmdRegistrationDataFormatter : DynamicFormatter<global::Networking.CmdRegistrationData>
    {
    }

    public sealed class CmdRequestFormatter : DynamicFormatter<global::Networking.CmdRequest>
    {
    }

    public sealed class CmdResponseFormatter : DynamicFormatter<global::Networking.CmdResponse>
    {
    }

    public sealed class StructSaveDataFormatter : DynamicFormatter<global::Networking.StructSaveData>
    {
    }
}
