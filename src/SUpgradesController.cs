/*
 * Applies premium upgrades through a singleton that is created on first access. Its constructor
 * reads "shopPremiumCooldownResourceTime" once, so the formula evaluator must already be
 * registered by then. Cooldown reset ends spell cooldowns and grants each resource clicker's
 * reward for that many seconds. Quick reset commits the pending crystals, recomputes new pending
 * crystals from the levels reached and resets building unlocks. Random item draws an item with
 * fixed weights. Each of these three ends in a notification. Any other upgrade type does nothing.
 */
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using System.Collections.Generic;
using UnityEngine.UI;

public class SUpgradesController
{

	int cooldownResetSeconds;
	static SUpgradesController unique;

	readonly GameCurrencies[] resourceCurrencies = new GameCurrencies[] {
		GameCurrencies.Gold,
		GameCurrencies.Stone,
		GameCurrencies.Wood,
		GameCurrencies.Gems
	};

	SUpgradesController()
	{
		IFormulaEvaluatorModule module = ModuleManager.GetModule<IFormulaEvaluatorModule>();
		cooldownResetSeconds = (int) module.Evaluate("shopPremiumCooldownResourceTime");
	}

    public static SUpgradesController Instance
    {
        get
        {
            if (unique == null)
            {
				unique = new SUpgradesController();
            }
            return unique;
        }
    }
	
    public void PerformPremium(Data.UpgradeTypes type, Data data)
    {
		switch(type)
		{
		case Data.UpgradeTypes.PremiumOnceCooldownReset:			
			// Reset Spell Cooldown
			SpellController.Instance.EndCooldowns ();

			// Reset Resource Cooldown
			ResourceClicker resourceClicker;
			List<double> resources = new List<double>();
			List<GameCurrencies> currencies = new List<GameCurrencies>();
			for (int i=0; i<resourceCurrencies.Length; ++i) {
				resourceClicker = ClickerController.Instance.GetResourceClicker(resourceCurrencies[i]);

				double earned = resourceClicker.GetRewardForSeconds(cooldownResetSeconds);
				// Only positive rewards are granted and listed, so the currency list and the
				// amount list stay parallel and the notification leaves out empty clickers.
				if (earned > 0) {
					GameResources.Add(earned, resourceClicker.RewardType, false);
					resources.Add(earned);
					currencies.Add(resourceCurrencies[i]);
				}
			}

			UINotificationReceiveResources.Instance.Show(currencies, resources, true);
			break;

		case Data.UpgradeTypes.PremiumOnceQuickReset:
			AudioController.Instance.PlayAudioClip("resetExecuted");
			
			GameResources.Add(GameResources.CrystalsUncommitted, GameCurrencies.Crystal, false);
			double crystals = 0;
			double bonus = Values.Upgrade(ValueMediators.Player, Data.UpgradeTypes.CrystalShopIncreaseCrystals);
			// Sums levels 0 through HighestLevelAchieved − 1. For example, a highest level of 3
			// adds the crystals for levels 0, 1 and 2.
			for (int i=0, imax=FightController.Instance.HighestLevelAchieved; i<imax; ++i) {
				crystals += DataCrystal.GetCrystalsForLevel(i, bonus);
			}
			GameResources.CrystalsUncommitted = crystals;
			
			UINotificationReceiveResources.Instance.Show(new List<GameCurrencies>() { GameCurrencies.Crystal }, 	
			                                             new List<double>() { crystals }, false);
			BuildingUnlockController.Instance.ResetPerformed();
            break;
		case Data.UpgradeTypes.PremiumPermanentRandomItem:
                // Five fixed weights are passed to the random generator in place of its own.
                int[] overrideWeights = new int[] {60, 40, 15, 4, 1};			
	            CraftClicker.Bonus.BonusItemData item = SBonusItemDataContainer.Instance.GenerateRandom(overrideWeights);
				UINotificationReceiveItem.Instance.Show(item);
			break;
		}
	}
}
