/*
 * Byte-sized keys for temporary stats; None is 0, then LastIsland and IsDeadLastTime.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum TemporaryStats : byte
    {
        None,
        LastIsland,
        IsDeadLastTime
    }
}
