/*
 * Gives TradeIteInfo and TradeStateModule MessagePack formatters that pass every call to
 * DynamicFormatter's per-type formatter.
 */
namespace MessagePack.Formatters.ConcreteSharedLogic.src.Modules
{
    public sealed class TradeIteInfoFormatter : DynamicFormatter<global::ConcreteSharedLogic.src.Modules.TradeIteInfo>
    {
    }

    public sealed class TradeStateModuleFormatter : DynamicFormatter<global::ConcreteSharedLogic.src.Modules.TradeStateModule>
    {
    }
}
