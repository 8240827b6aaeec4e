/*
 * Shop version of the upgrade row that always buys one level and tracks whether the upgrade has
 * reached its maximum level. It shows one of four state panels: max level reached, quick reset
 * unavailable, locked, or unlocked. Setup computes values only for buildings that support the
 * command and skips the gain, price and count labels once the maximum is reached. It ends in the
 * overridden SetInteractable, which picks the visible panel, and clicks on locked rows shake here
 * before reaching the base purchase logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIListItemBigShop : UIListItemBig
{
	// -------------------------------------------------
	// Editor Variables
	// -------------------------------------------------
    public GameObject PanelLockedNoUncommittedCrystals;
    public Language TextLockedNoUncommittedCrystals;

    public GameObject PanelMaxLevelReached;

    public GameObject PanelLevel;

    // -------------------------------------------------
    // Initialization
    // -------------------------------------------------
    bool reachedMaximum = false;

	public override void Setup (Data.UpgradeTypes upgradeType, global::Building building)
    {
		// Unsupported commands or a null building leave the row as it was.
		if (building != null && building.BuildingData.IsSupportedType(upgradeType))
        {
			this.Command = upgradeType;
            this.AttachedBuilding = building;

            Data data = this.AttachedBuilding.BuildingData;

			int skillLevelBonus = Values.Skill(ValueMediators.Player, this.Command, GameCurrencies.Default);
            this.currentLevel = Values.Level(ValueMediators.Player, this.Command, this.AttachedBuilding.ProducedCurrency) - skillLevelBonus;

			this.PanelLevelBonus.SetActive(skillLevelBonus > 0);
			this.TextLevelBonus.text = "+" + skillLevelBonus;

			if (this.Icon != null)
            {
                this.Icon.sprite = AssetController.Instance.GetIcon(this.Command, this.AttachedBuilding.ProducedCurrency);
            }

            if(this.Title != null)
            {
                this.Title.SetIdentifier("upgrade_" + this.Command.ToString());
            }

            if (this.Description != null)
            {
                this.Description.SetIdentifier("upgrade_" + this.Command.ToString() + "_description");
            }

            this.currencyToCheck = Data.GetAssociatedCurrency(this.Command);

			// The shop ignores the shared upgrade count and sells one level at a time.
			this.upgradeTimes = 1;

			// The maximum is checked against the next level; when it is reached, price keeps its
			// previous value and SetInteractable marks the row not buyable whatever the price.
			reachedMaximum = data.ReachedMaxLevel(this.Command, this.currentLevel + 1);
			if(!reachedMaximum)
			{
				reachedMaximum = data.ReachedMaxLevel(this.Command, this.currentLevel + upgradeTimes);

				if(!reachedMaximum)
				{
					// Provisional price, replaced by Values.ResourcePrice further down in the same
					// branch.
					this.price = ValueMediators.Player.GetUpgradePrice (data, this.Command, this.currentLevel + this.upgradeTimes, GameCurrencies.Default);
				}
			}

			this.upgradedLevel = this.currentLevel + this.upgradeTimes;

			if(this.Level != null)
			{
				this.Level.text = currentLevel.ToString ();
			}

			this.valueAttachement = Data.IsFactorUpgrade(Command) ? "%" : string.Empty;

		    // currentValue
            this.currentValue = GetDisplayedValue (Command, Values.Upgrade(ValueMediators.Player, AttachedBuilding.BuildingData, Command, this.currentLevel, this.AttachedBuilding.ProducedCurrency));
			// Set before the branch so both the current-value label and the gain label use it.
			this.isTimeUpgrade = Data.IsTimeUpgrade(Command);
			if(isTimeUpgrade)
			{
				CurrentValue.text = GameUtility.GetTime (currentValue);
			}
			else
			{
				CurrentValue.text = GameUtility.GetFormattedGameResource (currentValue) + valueAttachement;
			}

			// Screen Value Setup
			if (reachedMaximum == false)
			{
				// differenceToNextValue
				double nextValue = GetDisplayedValue(Command, Values.Upgrade(ValueMediators.Player, AttachedBuilding.BuildingData, Command, this.upgradedLevel, this.AttachedBuilding.ProducedCurrency));
				this.differenceToNextValue = nextValue - currentValue;
				string sign = differenceToNextValue > 0 ? "+" : string.Empty;

				if(this.isTimeUpgrade)
				{
					DifferenceToNextValue.text = sign + GameUtility.GetTime (differenceToNextValue);
				}
				else
				{
					DifferenceToNextValue.text = sign + GameUtility.GetFormattedGameResource (differenceToNextValue) + valueAttachement;
				}

				this.price = Values.ResourcePrice(ValueMediators.Player, data, this.Command, this.currentLevel, this.upgradedLevel, this.AttachedBuilding.ProducedCurrency);
				if (this.Price != null)
                {
					this.Price.text = GameUtility.GetFormattedGameResource(System.Math.Round(this.price));
                }

				if(this.Upgrades != null)
				{
					this.Upgrades.text = "x" + upgradeTimes.ToString ();
				}

				// Upgrades that have their own description hide the level and value labels.
				bool hasDescription = Data.HasDescription(Command);

				ActivateValues(!hasDescription);
			}

			if(this.Currency != null)
            {
                this.Currency.sprite = AssetController.Instance.GetCurrency(this.currencyToCheck);
            }

            // Runs whether or not the maximum was reached, so the panels always match
            // reachedMaximum.
            this.SetInteractable();
        }
	}

	/// <summary>
	/// Shows or hides the level and value labels; the count label is hidden in either case.
	/// </summary>
	private void ActivateValues(bool active)
	{
		if(Level != null)
		{
			Level.gameObject.SetActive(active);
		}

		if(CurrentValue != null)
			CurrentValue.gameObject.SetActive(active);

		if(DifferenceToNextValue != null)
			DifferenceToNextValue.gameObject.SetActive(active);

		if(Upgrades != null)
			Upgrades.gameObject.SetActive(false);
	}

	public override void PerformClick()
	{
		// Locked rows shake here; base PerformClick repeats the lock check together with the funds
		// check.
		if(this.AttachedBuilding.BuildingData.IsUpgradeUnlocked(this.Command))
		{
			base.PerformClick();
		}
		else
		{
			this.ClickAnimator.SetTrigger("Shake");
		}
	}

	protected override void SetInteractable()
	{
        // Unlike the base version, a row at maximum level is never interactable, and an affordable
        // price is drawn in plain white.
        bool interactable = GameResources.Check (price, this.currencyToCheck) && !reachedMaximum;
        bool upgradeUnlocked = this.AttachedBuilding.BuildingData.IsUpgradeUnlocked(Command);

        if (this.Price != null)
		{
			this.Price.color = interactable ? UnityEngine.Color.white : Colors.InsufficientResources;
            ShadowOverlay.SetActive(!interactable);
        }

        // All state panels are reset first so exactly one of them ends up active below; the title
        // and description, hidden only for a quick reset without crystals, are shown again.
        Title.gameObject.SetActive(true);
        Description.gameObject.SetActive(true);
        PanelUnlocked.SetActive (false);
		PanelLocked.SetActive (false);
        PanelLockedNoUncommittedCrystals.SetActive(false);
        PanelMaxLevelReached.SetActive(false);

		// Panel priority: max level, then quick reset without uncommitted crystals, then locked,
		// then unlocked.
		if(reachedMaximum == true)
		{
			PanelMaxLevelReached.SetActive(true);

			// For catch hints, the max panel hides the level and value and switches its text to
			// the upgradePurchased key.
			if(this.Command == Data.UpgradeTypes.PremiumPermanentCatchHints)
			{
				PanelLevel.SetActive(false);
				CurrentValue.gameObject.SetActive(false);

				PanelMaxLevelReached.GetComponentInChildren<Language>().SetIdentifier("upgradePurchased");
			}
		}
        else if (this.Command == Data.UpgradeTypes.PremiumOnceQuickReset && GameResources.CrystalsUncommitted == 0)
        {
            // Hides the title and description too, leaving only the no-crystals panel; base
            // PerformClick also refuses this purchase.
            PanelLevel.SetActive(false);
            CurrentValue.gameObject.SetActive(false);

            Title.gameObject.SetActive(false);
            Description.gameObject.SetActive(false);

            PanelLockedNoUncommittedCrystals.SetActive(true);
        }
        else if (!upgradeUnlocked)
        {
			PanelLevel.SetActive(false);
			CurrentValue.gameObject.SetActive(false);

			PanelLocked.SetActive (true);
            TextLocked.SetIdentifier("upgradeLocked");
            TextLocked.Format(this.AttachedBuilding.BuildingData.GetUpgradeUnlockLevel(Command));
        }
        else
        {
            this.PanelUnlocked.SetActive(true);

			// These premium items show no level panel even when they can be bought.
			if(this.Command == Data.UpgradeTypes.PremiumOnceCooldownReset
                || this.Command == Data.UpgradeTypes.PremiumOnceQuickReset
				|| this.Command == Data.UpgradeTypes.PremiumPermanentRandomItem
				|| this.Command == Data.UpgradeTypes.PremiumPermanentCatchHints)
			{
				PanelLevel.SetActive(false);
			}
        }
	}
}
