/*
 * Plain data row bound to the SHOPRESOURCES page. It holds only public fields, mixing ids, flags,
 * counters and timers, with no logic.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items {
    [GooglePageRef("SHOPRESOURCES")]
    public class ShopResource {
        public string id;
        public string ImageName;
        public string InappID;
        public string[] DropId;
        public string SpecialOffer;
        public int LiveTime;
        public bool DropAll;
        public string ShopType;
        public bool Ads;
        public int ShopOrder;
        public bool IsPack;
        public bool IsSpecialOffer;
        public bool Enabled;
        public int PossibleBuyCounter;
        public int RefreshTimer;
        public bool IsLootbox;
    }
}
