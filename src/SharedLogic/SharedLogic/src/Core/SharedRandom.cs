/*
 * Random that counts how many samples it has drawn in Step. A generator created with the same seed
 * and step skips that many samples to continue the sequence.
 */
using System;

namespace SharedLogic.SharedLogic.src.Core {
    public class SharedRandom : Random {
        public int Seed { get; }
        public ulong Step { get; private set; }

        public SharedRandom(int seed) : base(seed) {
            Seed = seed;
        }

        /// <summary>
        /// Each Sample call here goes through the override, so Step ends equal to step.
        /// </summary>
        public SharedRandom(int seed, ulong step) : base(seed) {
            Seed = seed;
            for (var i = 0UL; i < step; i++) {
                Sample();
            }
        }


        public override int Next(int minValue, int maxValue) {
            // Sample counts the step for ordinary ranges; a large range draws two raw samples
            // without calling Sample.
            if ((long)maxValue - minValue > int.MaxValue) {
                Step += 2;
            }
            return base.Next(minValue, maxValue);
        }

        protected override double Sample() {
            Step++;
            return base.Sample();
        }

        /// <summary>
        /// Not counted here, because the base method draws through the overridden Sample, which
        /// counts it.
        /// </summary>
        public override int Next(int maxValue) {
            return base.Next(maxValue);
        }

        /// <summary>
        /// The base Next() does not go through Sample, so the step is counted here.
        /// </summary>
        public override int Next() {
            Step++;
            return base.Next();
        }

        public override void NextBytes(byte[] buffer) {
            Step++;
            base.NextBytes(buffer);
        }

        /// <summary>
        /// Counted by the Sample override, so no count is added here.
        /// </summary>
        public override double NextDouble() {
            return base.NextDouble();
        }
    }
}
