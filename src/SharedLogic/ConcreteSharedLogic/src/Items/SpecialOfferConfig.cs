using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A special offer. All timers are in milliseconds.
    /// </summary>
    [GooglePageRef("SPECIALOFFER")]
    public class SpecialOfferConfig
    {
        public string Id;
        public string IllustrationName;
        public string IconName;
        public int Discount;
        public string InappID;
        public string[] DropId;
        public int ShowItems;
        public int PossibleBuyCounter;
        public bool InShop;
        public bool Enabled;

        /// <summary>
        /// Offer life time in milliseconds (0 - infinity)
        /// </summary>
        public long Timer;

        /// <summary>
        /// Time to next fire in milliseconds
        /// </summary>
        public long CooldownTimer;

        /// <summary>
        /// A time during which offer won't fire in milliseconds (41472000000 ms = VIP offer life time)
        /// </summary>
        public long DelayTimer;
    }
}
