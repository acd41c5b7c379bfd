/*
 * Wraps a TierDiceDef as a weighted unit that copies the definition's Weight, and defines a seeded
 * drop table over such units.
 */
using GALMEZA;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public sealed class TierDiceUnit : IDiceUnit
    {
        public float Weight { get; }

        public TierDiceDef Definition { get; }

        public TierDiceUnit(TierDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }
    }
    public sealed class TierDiceTable : AbstractDropTable<TierDiceUnit> 
    { 
        public TierDiceTable(int seed) : base(seed)
        { 
            
        }
    } 
}
