/*
 * Decides when an ad is shown and shows it. Initialize must run first: it reads the ad-free
 * interval from the formula "timerAds", starts the countdown, subscribes to the no-ads purchase
 * and reads the saved purchase flag. TickTimer counts the interval down, but only after the
 * tutorial is finished. Display shows an ad only when the countdown has reached zero and no
 * purchase or flag blocks ads. It then restarts the countdown and hides the menu until the ads
 * module reports that the ad closed.
 */
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.PortalAds;
using UnityEngine;
using CraftClicker.Tutorial;

public static class AdHandler
{
	static IPortalAdsModule module;

	static float minimumAdFreeTime;
    static float timer;

	public static bool AdsEnabled
    {
        get;
        set;
    }

    public static float TimeSinceLastAd = 30;
	
	public static void Initialize()
    {
		IFormulaEvaluatorModule evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
		minimumAdFreeTime = (float) evaluator.Evaluate("timerAds");		
		timer = minimumAdFreeTime; // maximale Spielzeit ohne Anzeige
        PaymentController.Instance.OnNoAdsPurchased += DisableAds;
        // A missing key reads as "False", so ads stay enabled until a purchase string has been
        // stored.
        AdsEnabled = PlayerPrefs.GetString("NoAdsPurchased", "False") == "False";
	}
	
	public static void Display()
    {
        if (PaymentController.Instance.NoAdsPurchased) return;
		if (!AdsEnabled) return;
		if (timer > 0) return;
		
		// The module is fetched or created only once, so its two events are subscribed only once.
		if (module == null)
        {
			module = ModuleManager.GetModule<IPortalAdsModule>();
			if (module == null)
            {
				module = new PortalAdsModule(112);
				ModuleManager.RegisterModule<IPortalAdsModule> (module);				
			}
			
			module.RemoveAds += OnRemoveAds;
			module.Closed += OnCloseAds;
		}
		
		module.Show();		
		timer = minimumAdFreeTime;
        TimeSinceLastAd = 0;
        UIMenu.Instance.SetVisibility(false);
    }
	
	public static void TickTimer(float deltaTime)
    {
		if (TutorialController.Instance.Finished) {
			timer -= deltaTime;
			TimeSinceLastAd += deltaTime;
		}
	}
	
	static void OnRemoveAds()
    {
		PaymentController.Instance.Purchase(0);
	}
	
	static void OnCloseAds()
    {
        UIMenu.Instance.SetVisibility(true);
    }

    static void DisableAds()
    {
        AdsEnabled = false;
    }
}
