using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Delay for one kind of push notification.
    /// </summary>
    [GooglePageRef("PUSH")]
    public class PushConfig
    {
        /// <summary>
        /// Notification identifier ex. Rent, Alarm, Sail
        /// </summary>
        public string Id;

        /// <summary>
        /// Time in milliseconds (after state change) when a notification will be fired
        /// </summary>
        public long Offset;
    }
}
