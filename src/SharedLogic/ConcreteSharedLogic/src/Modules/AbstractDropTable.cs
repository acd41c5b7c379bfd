/*
 * Dice table base whose weighted rolls come from a seeded SharedRandom, so the same seed and step
 * reproduce the same picks.
 */
using GALMEZA;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public abstract class AbstractDropTable<T> : AbstractDiceTable<T> where T : IDiceUnit
    {
        private SharedRandom _rnd;
        protected AbstractDropTable(int seed)
        {
            _rnd = new SharedRandom(seed);
        }

        /// <summary>
        /// Recreates the generator with the same seed at the given step, repositioning the
        /// sequence.
        /// </summary>
        public void SetRandomStep(ulong step)
        {
            _rnd = new(_rnd.Seed, step);
        }

        protected override float GetRandomValue(float totalWeight)
        {
            return _rnd.NextFloat(0, totalWeight);
        }
    }
}
