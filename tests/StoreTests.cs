using Store;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        [Fact]
        public void AStorePurchaseIsNotGivenWithoutAVerifiedPayment()
        {
            SingletonMonoBehaviours.DestroyAll();
            var store = SingletonMonoBehaviour<StoreManager>.Instance;
            var completed = 0;
            var failed = 0;
            store.OnPurchaseComplete = () => completed++;
            store.onPurchaseFailed = id => failed++;

            store.Purchase("raft.shopappchest");
            Engine.Frame();
            UnityPurchasing.TestApproveNextPurchase(true);
            store.Purchase("raft.shopappchest");
            Engine.Frame();

            Assert.Equal(0, completed);
            Assert.Equal(1, failed);
            Engine.DestroyAll();
        }
    }
}
