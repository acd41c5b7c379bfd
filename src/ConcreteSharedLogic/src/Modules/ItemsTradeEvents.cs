namespace ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Pushed by CompleteTrade once a trade with all its items is removed; IndxOfTrade is its id.
    /// </summary>
    public class ItemsTradeCompleteEvent
    {
        public int IndxOfTrade;
    }

    /// <summary>
    /// Pushed when items are added to a trade, or it is removed or completed.
    /// </summary>
    public class ItemsTradeChangeEvent
    {
        public int TradeID;
    }
}
