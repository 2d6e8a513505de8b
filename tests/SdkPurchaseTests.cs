// Waiting for part 001's StoreManager, Profile, ShopManager and StorageLogger to build (they sit in
// the game's core cluster: Profile, GameManager, ShopItem, HTTPServer.Misc). Rename to
// SdkPurchaseTests.cs once `frontier` lists none of them.
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    public class SdkPurchaseTests
    {
        private static void RunFrames(Func<bool> done, int limit)
        {
            for (int i = 0; i < limit && !done(); i++)
            {
                Application.RunFrame();
            }
        }

        [Fact]
        public void InAppPurchaseThroughStoreManagerIsAnsweredUnpaid()
        {
            int goldBefore = SingletonGameObject<Profile>.Instance.GetMoney().GetGold();
            StoreManager store = Singleton<StoreManager>.Instance;
            int closed = 0;
            string bought = null;
            Action onClosed = () => closed++;
            Action<string> onBought = sid => bought = sid;
            store.PurchaseClosedEvent += onClosed;
            StoreManager.EventProductBought += onBought;
            try
            {
                store.BuyProduct("gold_pack_1");

                // Connecting to the billing service ends 1.5 s after the inventory answer; the
                // purchase then goes to the store, which answers unpaid.
                RunFrames(() => closed > 0, 120);

                Assert.Equal(1, closed);
                Assert.Null(bought);
                Assert.True(store.IsConnected());
                Assert.False(SingletonGameObject<WaitingManager>.Instance.IsActive());
                Assert.Equal(MessageBoardManager.Messages.FailurePurchased, SingletonGameObject<MessageBoardManager>.Instance.GetMessageType());
                Assert.Equal(goldBefore, SingletonGameObject<Profile>.Instance.GetMoney().GetGold());
            }
            finally
            {
                store.PurchaseClosedEvent -= onClosed;
                StoreManager.EventProductBought -= onBought;
            }
        }

        [Fact]
        public void AlternativeStorePurchaseIsCancelledWithoutPayment()
        {
            StoreManager store = Singleton<StoreManager>.Instance;
            int closed = 0;
            string bought = null;
            Action onClosed = () => closed++;
            Action<string> onBought = sid => bought = sid;
            store.PurchaseClosedEvent += onClosed;
            StoreManager.EventProductBought += onBought;
            try
            {
                store.BuyProduct("gold_pack_1", true);

                Assert.Equal(1, closed);
                Assert.Null(bought);
            }
            finally
            {
                store.PurchaseClosedEvent -= onClosed;
                StoreManager.EventProductBought -= onBought;
            }
        }

        [Fact]
        public void StorageLogItemRoundTripsThroughJsonFx()
        {
            var item = new StorageLogger.LogItem(StorageLogger.MessageType.Warning);
            string json = item.Serialize();

            var read = new StorageLogger.LogItem();
            read.Deserialize(json);

            Assert.Equal(StorageLogger.MessageType.Warning, read.Type);
            Assert.Contains("\"message_type\":" + (int)StorageLogger.MessageType.Warning, json);
        }

        [Fact]
        public void StorageLogItemFromBrokenJsonFallsBackToNone()
        {
            var read = new StorageLogger.LogItem(StorageLogger.MessageType.Error);
            read.Deserialize("{\"message_type\": ");

            Assert.Equal(StorageLogger.MessageType.None, read.Type);
        }
    }
}
