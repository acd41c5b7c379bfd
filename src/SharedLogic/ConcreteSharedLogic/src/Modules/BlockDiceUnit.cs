/*
 * Dice unit wrapping a BlockDiceDef, copying its Weight once at construction, so later edits to
 * the definition's weight do not change it.
 */
using SharedLogic.ConcreteSharedLogic.src.Items;
using GALMEZA;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public sealed class BlockDiceUnit : IDiceUnit
    {
        public float Weight { get; }

        public BlockDiceDef Definition { get; }

        public BlockDiceUnit(BlockDiceDef def)
        {
            Weight = def.Weight;
            Definition = def;
        }
    }
}
