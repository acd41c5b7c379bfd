
/*
 * Seeded drop table whose units are BlockDiceUnit entries, with no added behavior.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public sealed class BlockDiceTable : AbstractDropTable<BlockDiceUnit>
    {
        public BlockDiceTable(int seed) : base(seed)
        {

        }
    }

}
