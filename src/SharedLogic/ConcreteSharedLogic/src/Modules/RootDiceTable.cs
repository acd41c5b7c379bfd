/*
 * Weighted drop table whose entries wrap RootDiceDef definitions. Each unit exposes its
 * definition's Weight through IDiceUnit, and the table is built on AbstractDropTable with a seed.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{ 
    public sealed class RootDiceTable : AbstractDropTable<RootDiceUnit>
    {
        public RootDiceTable(int seed) : base(seed)
        {
        }
    }

    public sealed class RootDiceUnit : GALMEZA.IDiceUnit
    {
        public float Weight { get; }
        public RootDiceDef Definition{ get; }

        public RootDiceUnit(RootDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }
    }
}
