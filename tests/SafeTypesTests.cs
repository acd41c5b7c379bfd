/*
 * Checks that a SafeInt survives a round trip through Serializer, and that flipping one bit of its
 * stored bytes makes reading Value throw and call CryptoData.OnCheatDetect.
 */
using System;
using SharedLogic;
using Xunit;

namespace Game.Tests
{
    public class SafeTypesTests
    {
        [Fact]
        public void ASavedSafeIntLoadsBackItsValue()
        {
            var value = new SafeInt();
            value.Value = 123456;

            var loaded = Serializer.Deserialize<SafeInt>(Serializer.Serialize(value));

            Assert.Equal(123456, loaded.Value);
            loaded.Value = -7;
            Assert.Equal(-7, loaded.Value);
        }

        [Fact]
        public void ChangedBytesAreReportedAsCheating()
        {
            var value = new SafeInt();
            value.Value = 50;
            var loaded = Serializer.Deserialize<SafeInt>(Serializer.Serialize(value));
            // The entries of Order are indices into Data, so this flips one bit of the byte at the
            // index that Order[3] holds.
            loaded.Crypto.Data[loaded.Crypto.Order[3]] ^= 0x10;
            var detected = false;
            // OnCheatDetect is static, so the previous handler is restored in finally even if the
            // assert fails.
            var previous = CryptoData.OnCheatDetect;
            CryptoData.OnCheatDetect = () => detected = true;
            try
            {
                Assert.Throws<Exception>(() => loaded.Value);
            }
            finally
            {
                CryptoData.OnCheatDetect = previous;
            }

            Assert.True(detected);
        }
    }
}
