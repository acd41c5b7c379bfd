/*
 * Checks that a SharedRandom rebuilt from another's Seed and Step after five draws reports step 5
 * and then gives the same next value.
 */
using SharedLogic.SharedLogic.src.Core;
using Xunit;

namespace Game.Tests
{
    public class SharedRandomTests
    {
        [Fact]
        public void RebuiltFromSeedAndStepContinuesTheSameSequence()
        {
            var random = new SharedRandom(42);
            for (var i = 0; i < 5; i++)
            {
                random.Next();
            }

            var rebuilt = new SharedRandom(random.Seed, random.Step);

            Assert.Equal(5UL, rebuilt.Step);
            Assert.Equal(random.Next(), rebuilt.Next());
        }
    }
}
