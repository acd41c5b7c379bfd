/*
 * Region serializes a region name and an active flag, and RegionUpdateEvent is an event type with
 * no data.
 */
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject(false)]
    public class Region
    {
        [Key(0)]
        public string RegionName;
        [Key(1)]
        public bool IsActive;
    }

    public class RegionUpdateEvent
    {

    }
}
