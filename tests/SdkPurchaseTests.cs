/*
 * Checks that a purchase through the StoreManager singleton ends without payment. On the normal
 * path, frames run until the store closes the purchase with the failure message; on the
 * alternative-store path, the purchase closes at once. Each test counts PurchaseClosedEvent calls
 * and records any product reported as bought, then removes its handlers in finally.
 * EventProductBought is static, so a handler left on it would outlive the test.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    public class SdkPurchaseTests
    {
        [Fact]
        public void InAppPurchaseThroughStoreManagerIsAnsweredUnpaid()
        {
            // Gold is read first to show that the failed purchase leaves it unchanged.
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
                SdkTests.RunFrames(() => closed > 0, 120);

                // The close is raised exactly once and no product is reported bought. The store
                // stays connected and the waiting indicator is hidden.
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
                GuiTests.CleanBoard();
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

                // No frames are run, so the close must be raised during BuyProduct itself.
                Assert.Equal(1, closed);
                Assert.Null(bought);
            }
            finally
            {
                store.PurchaseClosedEvent -= onClosed;
                StoreManager.EventProductBought -= onBought;
            }
        }
    }
}
