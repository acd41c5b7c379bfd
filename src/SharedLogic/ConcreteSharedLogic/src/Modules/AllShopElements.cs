/*
 * MessagePack wrapper holding the full list of shop elements under key 0.
 */
using MessagePack;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class AllShopElements
    {
        [Key(0)]
        public List<ShopElement> AllElements;
    }
}
