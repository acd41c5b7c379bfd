/*
 * One rolled item entry holding id, count and a durability multiplier, which is 1 for non-durable
 * items.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public sealed class DropResultItem
    {
        public readonly string ID;

        public readonly int Count;

        public readonly float DurabilityMult;

        public DropResultItem(string id, int count, float durabilityMult)
        {
            ID = id;
            Count = count;
            DurabilityMult = durabilityMult;
        }
    }
}
