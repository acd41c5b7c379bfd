/*
 * The same pattern for two item types: empty sealed DynamicFormatter subclasses for
 * GameItemStorage and PlayInventoryInfo.
 */
namespace MessagePack.Formatters.ConcreteSharedLogic.src.Items
{
    public sealed class GameItemStorageFormatter : DynamicFormatter<global::ConcreteSharedLogic.src.Items.GameItemStorage>
    {
    }

    public sealed class PlayInventoryInfoFormatter : DynamicFormatter<global::ConcreteSharedLogic.src.Items.PlayInventoryInfo>
    {
    }
}
