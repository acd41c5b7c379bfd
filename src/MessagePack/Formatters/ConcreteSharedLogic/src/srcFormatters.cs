/*
 * Gives SaveDeltaStruct a MessagePack formatter that defers entirely to DynamicFormatter.
 */
namespace MessagePack.Formatters.ConcreteSharedLogic.src
{
    public sealed class SaveDeltaStructFormatter : DynamicFormatter<global::ConcreteSharedLogic.src.SaveDeltaStruct>
    {
    }
}
