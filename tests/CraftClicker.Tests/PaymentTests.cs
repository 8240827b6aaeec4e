/*
 * Tests PaymentController and the payment module against BillingService. Store sets whether
 * BillingService pays, why it fails, and which items it owns. The tests check premium currency in
 * GameResources, the saved "NoAdsPurchased" flag, OnNoAdsPurchased events counted by CountNoAds,
 * and the messages written to Game.Log. Each test subscribes before its steps and unsubscribes in
 * finally, leaving a store that declines and owns nothing.
 */
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class PaymentTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the count starts at zero.
        /// </summary>
        int noAdsEvents;

        void Store(bool pays, PurchaseFailureReason reason = PurchaseFailureReason.PaymentDeclined)
        {
            BillingService.Pays = pays;
            BillingService.FailureReason = reason;
            // Clearing Owned keeps a restore from returning an earlier test's purchases.
            BillingService.Owned.Clear();
        }

        void CountNoAds()
        {
            noAdsEvents++;
        }

        [Fact]
        public void OnlyAPaidPurchaseGrantsPremiumOrNoAdsAndRestoreBringsNoAdsBack()
        {
            PaymentController payment = PaymentController.Instance;
            GameResources.Set(0, GameCurrencies.Premium);
            PlayerPrefs.DeleteKey("NoAdsPurchased");
            payment.OnNoAdsPurchased += CountNoAds;
            try
            {
                // A declining store grants neither premium (item 1) nor no-ads (item 0). The
                // failure is logged with the package id and the reason.
                Store(false);
                payment.Purchase(1);
                payment.Purchase(0);
                Assert.Equal(0, GameResources.Get(GameCurrencies.Premium));
                Assert.False(PlayerPrefs.HasKey("NoAdsPurchased"));
                Assert.Equal(0, noAdsEvents);
                Assert.Contains("Error: Error occurred:Purchase of " + payment.PaymentItems[1].PackageId + " failed: PaymentDeclined", Game.Log);

                // A paid item 1 adds its Value in premium. A paid item 0 saves "True" and raises
                // the event once.
                BillingService.Pays = true;
                payment.Purchase(1);
                payment.Purchase(0);
                Assert.Equal(payment.PaymentItems[1].Value, GameResources.Get(GameCurrencies.Premium));
                Assert.Equal("True", PlayerPrefs.GetString("NoAdsPurchased", "False"));
                Assert.Equal(1, noAdsEvents);

                // on a new install the store gives back what is owned (no-ads), not what was used up
                PlayerPrefs.DeleteKey("NoAdsPurchased");
                // A restore brings no-ads back and raises the event again, but the premium already
                // used up is not granted twice.
                ModuleManager.GetModule<IPaymentModule>().RestorePurchases();
                Assert.Equal("True", PlayerPrefs.GetString("NoAdsPurchased", "False"));
                Assert.Equal(2, noAdsEvents);
                Assert.Equal(payment.PaymentItems[1].Value, GameResources.Get(GameCurrencies.Premium));
            }
            finally
            {
                payment.OnNoAdsPurchased -= CountNoAds;
                Store(false);
            }
        }

        [Fact]
        public void InvalidCanceledUnknownOrUnownedPurchasesGrantNothing()
        {
            PaymentController payment = PaymentController.Instance;
            GameResources.Set(0, GameCurrencies.Premium);
            payment.OnNoAdsPurchased += CountNoAds;
            try
            {
                Store(true);
                int logged = Game.Log.Count;
                // Ids -1 and Count are both out of range. Each logs exactly "Invalid payment ID",
                // with nothing else logged between them.
                payment.Purchase(-1);
                payment.Purchase(payment.PaymentItems.Count);
                Assert.Equal(new[] { "Error: Invalid payment ID", "Error: Invalid payment ID" }, Game.Log.GetRange(logged, Game.Log.Count - logged));
                ModuleManager.GetModule<IPaymentModule>().Purchase("unknown");
                Assert.Contains("Error: Error occurred:Unknown product: unknown", Game.Log);

                // A canceled purchase logs a warning and grants nothing.
                Store(false, PurchaseFailureReason.UserCancelled);
                payment.Purchase(2);
                Assert.Contains("Warning: User canceled payment", Game.Log);
                // With Owned cleared, a restore grants no premium and raises no event.
                ModuleManager.GetModule<IPaymentModule>().RestorePurchases();
                Assert.Equal(0, GameResources.Get(GameCurrencies.Premium));
                Assert.Equal(0, noAdsEvents);
            }
            finally
            {
                payment.OnNoAdsPurchased -= CountNoAds;
                Store(false);
            }
        }
    }
}
