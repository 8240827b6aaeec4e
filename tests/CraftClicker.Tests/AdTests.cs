/*
 * Checks the ad timer against the balancing value timerAds. The timer stands still while the
 * tutorial is unfinished and counts once the tutorial step reads TutorialFinished. Display only
 * tries to show an ad after a full timerAds has passed. Buying product 0 through
 * PaymentController, with BillingService set to pay, turns ads off, and a later Initialize keeps
 * them off from the saved NoAdsPurchased flag. The finally block puts the tutorial step and
 * billing state back, so the other tests in the Game collection start alike.
 */
using System;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class AdTests
    {
        const string TutorialStep = "CurrentTutorialStep";

        [Fact]
        public void AdsWaitTimerAdsOfPlayAfterTheTutorialAndStopOnceNoAdsIsBought()
        {
            float timerAds = (float)ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("timerAds");
            // The saved step is kept for the finally block; null means there was none, and the key
            // is deleted there instead of being set.
            string step = PlayerPrefs.GetString(TutorialStep, null);
            PlayerPrefs.DeleteKey("NoAdsPurchased");
            PlayerPrefs.DeleteKey(TutorialStep);
            // as GameController does once the balancing is read
            AdHandler.Initialize();
            try
            {
                Assert.True(AdHandler.AdsEnabled);
                float sinceLastAd = AdHandler.TimeSinceLastAd;
                AdHandler.TickTimer(timerAds);
                // With no tutorial step saved, a whole period adds nothing to the timer.
                Assert.Equal(sinceLastAd, AdHandler.TimeSinceLastAd);
                AdHandler.Display();

                PlayerPrefs.SetString(TutorialStep, "TutorialFinished");
                // One second short of timerAds the ad is not yet due, so this Display returns
                // without reaching the layout.
                AdHandler.TickTimer(timerAds - 1);
                AdHandler.Display();
                AdHandler.TickTimer(1);
                // Example: with timerAds 60, the 59 s and 1 s ticks bring the timer to sinceLastAd
                // + 60; the check allows three decimals for float sums.
                Assert.Equal(sinceLastAd + timerAds, AdHandler.TimeSinceLastAd, 3);
                // now an ad is due; its layout is an engine prefab not written here, so showing it stops there,
                // before the portal is asked for an ad
                Assert.Equal("Unable to load PortalAdsLayout!", Assert.ThrowsAny<Exception>(() => AdHandler.Display()).Message);

                BillingService.Pays = true;
                PaymentController.Instance.Purchase(0);
                Assert.False(AdHandler.AdsEnabled);
                AdHandler.Display();
                // the next start reads the bought flag
                AdHandler.Initialize();
                AdHandler.TickTimer(timerAds);
                Assert.False(AdHandler.AdsEnabled);
                AdHandler.Display();
            }
            finally
            {
                BillingService.Pays = false;
                BillingService.Owned.Clear();
                PlayerPrefs.DeleteKey("NoAdsPurchased");
                if (step == null) PlayerPrefs.DeleteKey(TutorialStep); else PlayerPrefs.SetString(TutorialStep, step);
                AdHandler.Initialize();
            }
        }
    }
}
