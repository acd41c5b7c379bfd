/*
 * Read-only record of one roll: the step and seed it used and the list of items produced.
 */
using System;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public sealed class DropResult
    {
        public readonly List<DropResultItem> Items;
        public readonly int Seed;
        public readonly UInt64 Step;

        public DropResult(UInt64 step, int seed, List<DropResultItem> items)
        {
            Step = step;
            Seed = seed;
            Items = items;
        }
    }
}
