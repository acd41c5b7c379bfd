using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A condition that can trigger a special offer once CompareCounter is reached.
    /// </summary>
    [GooglePageRef("SPECIALOFFERCOND")]
    public class SpecialOfferConditionConfig
    {   
        public string OfferId;

        /// <summary>
        /// Event which wants to fire offer (e.g. PickUpItem)
        /// </summary>
        public string ConditionType;

        /// <summary>
        /// Shows what thing will be compared (e.g. killed enemy id, picked up item id)
        /// </summary>
        public string CompareId;

        /// <summary>
        /// Necessary count of conditions to fire an offer
        /// </summary>
        public int CompareCounter;

        /// <summary>
        /// Specifies how to compare (more or exact)
        /// </summary>
        public string CompareType;
    }
}
