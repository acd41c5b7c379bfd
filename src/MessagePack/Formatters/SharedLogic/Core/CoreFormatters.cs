/*
 * Formatters for CommandData and SaveData; CommandData is written as the array [CommandId,
 * Params].
 */
namespace MessagePack.Formatters.SharedLogic.Core
{
    public sealed class CommandDataFormatter : DynamicFormatter<global::SharedLogic.Core.CommandData>
    {
    }

    public sealed class SaveDataFormatter : DynamicFormatter<global::SharedLogic.Core.SaveData>
    {
    }
}
