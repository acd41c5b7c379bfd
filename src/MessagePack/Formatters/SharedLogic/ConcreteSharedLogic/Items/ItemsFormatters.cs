/*
 * Gives GameItemsStack a MessagePack formatter that delegates all work to DynamicFormatter.
 */
namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.Items
{
    public sealed class GameItemsStackFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>
    {
    }
}
