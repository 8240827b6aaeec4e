/*
 * Upgrade row that shows, for one building upgrade, the current value, the gain after buying, the
 * price, the level and a skill bonus badge, and buys the upgrade when its button is clicked. Setup
 * does all the computing and drawing, and every refresh path (currency changes, upgrade-count
 * changes, the Refresh overloads) reruns it with the stored Command and AttachedBuilding. The
 * number of levels bought comes from the shared UIScreen count, or in Max mode (count 0) from how
 * many levels the player can afford. PerformClick checks unlock state, funds and two premium
 * special cases before applying the upgrade and charging the price from the last Setup.
 */
using System;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.UI;

public class UIListItemBig : UIListItem
{
	// -------------------------------------------------
	// Properties
	// -------------------------------------------------

	public Animator MyAnimator 
	{
		get { return GetComponent<Animator> (); }
	}
	// -------------------------------------------------
	// Variables
	// -------------------------------------------------
	public Language Title;

	public Language Description;

	public Text CurrentValue;

	public Text DifferenceToNextValue;

	public Text Price;

	public Text Level;

	public Text Upgrades;

	public Image Icon;

	public Image Currency;

	public GameObject PanelUnlocked;

	public GameObject PanelLocked;

	public Language TextLocked;

	public GameObject PanelLevelBonus;

	public Text TextLevelBonus;

	/// <summary>
	/// Suffix appended to displayed numbers: "%" for factor upgrades, otherwise empty.
	/// </summary>
	protected string valueAttachement = string.Empty;

	/// <summary>
	/// Cost of the currently shown purchase, from currentLevel to upgradedLevel; read by
	/// PerformClick and SetInteractable.
	/// </summary>
	protected double price;

	/// <summary>
	/// Levels bought per click: the shared UIScreen count, or in Max mode at least 1 of what can be
	/// afforded.
	/// </summary>
	protected int upgradeTimes;

	protected int upgradedLevel;

	/// <summary>
	/// Level without the skill bonus, which is shown separately in the bonus badge.
	/// </summary>
	protected int currentLevel;

	protected double currentValue;

	protected double differenceToNextValue;

    protected int sparcleItemsToRecieve;

    protected GameCurrencies currencyToCheck;

	protected bool isTimeUpgrade;

	protected bool isFactorUpgrade;

    public LongClickButton Button;

    public Animator ClickAnimator;

	private void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, so these handlers stay attached while the
		// object is disabled; Setup itself returns early when the component is disabled.
		GameResources.OnValueChanged += CurrencyChanged;
		UIScreen.OnUpgradeTimesChanged += OnUpgradeTimesChanged;

		// Starts from the shared count so the first Setup has a value before any change event
		// arrives.
		upgradeTimes = UIScreen.UpgradeTimesCount;

        // A normal click and a long click both run the same purchase.
        Button.Clicked.AddListener(PerformClick);
        Button.LongClicked.AddListener(PerformClick);
    }

	private void OnDestroy()
	{
		GameResources.OnValueChanged -= CurrencyChanged;
		UIScreen.OnUpgradeTimesChanged -= OnUpgradeTimesChanged;
	}

	// -------------------------------------------------
	// Methods
	// -------------------------------------------------
	private void CurrencyChanged(double value, GameCurrencies currency)
	{
		// Only Max mode (count 0) depends on how much currency is held, so fixed counts skip this
		// refresh; changes in the upgrade's own currency still reach RefreshValues.
		if (UIScreen.UpgradeTimesCount != 0)
		{
			return;
		}

		this.Refresh();
	}

	private void OnUpgradeTimesChanged(int upgradeTimes)
	{
		// Stored before Refresh because Setup keeps this value unless the shared count is 0.
		this.upgradeTimes = upgradeTimes;

		this.Refresh();
	}

    public virtual void Setup(Data.UpgradeTypes upgradeType, Building building)
    {
        // The guards leave every displayed value and the stored Command and building untouched.
        if (!this.enabled)
        {
            return;
        }

        if (building == null)
		{
            return;
        }

        if (this.sparcleItemsToRecieve != 0)
        {
            return;
        }

        this.Command = upgradeType;

        this.AttachedBuilding = building;

        // Skill levels are subtracted so level, value and price start from the purchased level;
        // for example Level 12 with Skill 2 gives currentLevel 10 and a "+2" badge.
        int skillLevelBonus = Values.Skill(ValueMediators.Player, this.Command, GameCurrencies.Default);
        this.currentLevel = Values.Level(ValueMediators.Player, this.Command, this.AttachedBuilding.ProducedCurrency) - skillLevelBonus;

		// The badge is hidden at zero, though its text is still written as "+0".
		this.PanelLevelBonus.SetActive(skillLevelBonus > 0);
		this.TextLevelBonus.text = "+" + skillLevelBonus;

        if(this.Icon != null)
        {
            this.Icon.sprite = AssetController.Instance.GetIcon(this.Command, this.AttachedBuilding.ProducedCurrency);
        }

        if (this.Title != null)
        {
            this.Title.SetIdentifier("upgrade_" + this.Command.ToString());
        }

        if (this.Description != null)
        {
            this.Description.SetIdentifier("upgrade_" + this.Command.ToString() + "_description");

            // Only spell descriptions take format arguments; the meteor one also needs the base
            // damage from the formula evaluator, truncated to int.
            switch (this.Command)
            {
                case Data.UpgradeTypes.SpellMeteor:

                    IFormulaEvaluatorModule module = ModuleManager.GetModule<Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule>();
                    int damage = (int)module.Evaluate("meteorValueBase");
                    Description.Format(damage, Values.SpellDuration(Command));
                    break;

                case Data.UpgradeTypes.SpellRocket:
                case Data.UpgradeTypes.SpellFlash:
                    Description.Format(Values.SpellDuration(Command));
                    break;

            }
        }

        this.currencyToCheck = Data.GetAssociatedCurrency(this.Command);

		// In Max mode the count becomes the affordable number of levels for the currency held, but
		// at least 1 so a price and gain are still shown; otherwise the stored count is used.
		if(UIScreen.UpgradeTimesCount == 0)
		{
            // upgradeTimes as Max
            this.upgradeTimes = Mathf.Max(1, Values.MaximumUpgrades(ValueMediators.Player, this.AttachedBuilding.BuildingData, this.Command, this.currentLevel, GameResources.Get(this.currencyToCheck), this.AttachedBuilding.ProducedCurrency));
        }

        // Example: currentLevel 10 with upgradeTimes 5 gives upgradedLevel 15, the level that the
        // next value and price are computed for.
        this.upgradedLevel = currentLevel + upgradeTimes;

		this.isFactorUpgrade = Data.IsFactorUpgrade(Command);
		this.isTimeUpgrade = Data.IsTimeUpgrade(Command);

		this.valueAttachement = isFactorUpgrade ? "%" : string.Empty;

		// currentValue
		this.currentValue = GetDisplayedValue(Command, Values.Upgrade(ValueMediators.Player, AttachedBuilding.BuildingData, Command, this.currentLevel, this.AttachedBuilding.ProducedCurrency));

		// nextValue
		double nextValue = GetDisplayedValue (Command, Values.Upgrade(ValueMediators.Player, AttachedBuilding.BuildingData, Command, upgradedLevel, this.AttachedBuilding.ProducedCurrency));

		// differenceToNextValue
		this.differenceToNextValue = nextValue - currentValue;
		// Only positive gains get an explicit "+"; zero shows with no sign.
		string sign = differenceToNextValue > 0 ? "+" : string.Empty;

		// Screen Value Setup
		if(this.isTimeUpgrade)
		{
			// Time upgrades format values as durations; the rest use the resource formatter plus
			// the percent suffix.
			CurrentValue.text = GameUtility.GetTime (currentValue);
			DifferenceToNextValue.text = sign + GameUtility.GetTime (differenceToNextValue);
		}
		else
		{
			CurrentValue.text = GameUtility.GetFormattedGameResource (currentValue) + valueAttachement;
			DifferenceToNextValue.text = sign + GameUtility.GetFormattedGameResource (differenceToNextValue) + valueAttachement;
		}

		// Price for going from currentLevel to upgradedLevel, charged as one sum by PerformClick.
		this.price = Values.ResourcePrice(ValueMediators.Player, this.AttachedBuilding.BuildingData, Command, this.currentLevel, this.upgradedLevel, this.AttachedBuilding.ProducedCurrency);

		if(this.Level != null)
		{
			this.Level.text = currentLevel.ToString();
		}

        // The shown price is rounded to a whole number, while the funds check and the charge use
        // the unrounded value.
        string formatedPrice = GameUtility.GetFormattedGameResource(Math.Round(this.price));
        if (this.Price != null)
		{
			this.Price.text = formatedPrice;
		}

        if (this.Currency != null)
        {
            this.Currency.sprite = AssetController.Instance.GetCurrency(this.currencyToCheck);
        }

        if (this.Upgrades != null)
		{
			this.Upgrades.text = "x" + upgradeTimes.ToString();
		}

		// Colors and lock panels depend on the price just computed, so this runs last.
		this.SetInteractable();
	}

	public override void PerformClick()
	{
        // Checks run in order: missing building or currency, then lock and funds (with a shake),
        // then the two premium special cases, before anything is charged.
        if (this.AttachedBuilding == null)
        {
            return;
        }

        if(this.currencyToCheck == GameCurrencies.None)
        {
            return;
        }

		if(!this.AttachedBuilding.BuildingData.IsUpgradeUnlocked(this.Command)
            || !GameResources.Check(price, this.currencyToCheck))
        {
            this.ClickAnimator.SetTrigger("Shake");
            return;
        }

        // A quick reset with no uncommitted crystals is refused silently, without the shake.
        if (this.Command == Data.UpgradeTypes.PremiumOnceQuickReset && GameResources.CrystalsUncommitted == 0)
        {
            return;
        }

        // When both the active and the stacked bonus items are full, the click offers to buy more
        // stack room instead of the item.
        if(this.Command == Data.UpgradeTypes.PremiumPermanentRandomItem && SBonusItemDataContainer.Instance.IsActiveFull && SBonusItemDataContainer.Instance.IsStackFull)
        {
            this.PerformStackUpgrade();
            return;
        }

        this.InitializeBuyAnimation();

        this.ClickAnimator.SetTrigger("Squeeze");

        // Uses the price and count from the last Setup; the Refresh below recomputes both for the
        // new level.
        this.AttachedBuilding.BuildingData.Upgrade(Command, this.upgradeTimes);
        GameResources.Add(-this.price, this.currencyToCheck, false);
        // Always passed the premium shop's data, whichever building this row belongs to.
        SUpgradesController.Instance.PerformPremium(Command, SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop).BuildingData);

        this.Refresh();
	}

    private void PerformStackUpgrade()
    {
        if(MenuController.Instance.ActivePopup == null)
        {
            // Price tier from the current maximum stack, as on the Items screen. Example: MaximumStack
            // 12 gives 12/3+1 = 5.
            Price price = SBonusItemDataContainer.GetStackedUpgradePrice(SBonusItemDataContainer.Instance.MaximumStack / 3 + 1);

            UIPopupPay popup = MenuController.Instance.ShowPopup(Popups.Pay) as UIPopupPay;
            popup.SetTitle("popup_AddStackBecauseFull");
            // The callback grows the stack first and then pays the price.
            popup.Setup(price, delegate()
            {
                SBonusItemDataContainer.Instance.UpgradeStack();
                price.Pay();
            }, false);
        }
    }

    protected virtual void SetInteractable()
	{
        // Interactable here means affordable; lock state is shown separately through the panels.
        bool interactable = GameResources.Check(price, this.currencyToCheck);
        bool upgradeUnlocked = this.AttachedBuilding.BuildingData.IsUpgradeUnlocked(Command);

        if (this.Price != null)
		{
			this.Price.color = interactable ? Colors.SufficientResources : Colors.InsufficientResources;

            ShadowOverlay.SetActive(!interactable);
        }

        this.PanelUnlocked.SetActive(upgradeUnlocked);
        this.PanelLocked.SetActive(!upgradeUnlocked);

        // Locked rows show the level at which the upgrade unlocks.
        if (!upgradeUnlocked)
        {
            this.TextLocked.SetIdentifier("upgradeLocked");
            this.TextLocked.Format(this.AttachedBuilding.BuildingData.GetUpgradeUnlockLevel(Command));
        }
    }

	public override void Refresh()
	{
		// Reruns Setup with the stored command and building; before the first Setup the building
		// is null, so the guard returns.
		this.Setup(this.Command, this.AttachedBuilding);
	}

	public override void Refresh(Data d)
	{
		this.Setup(this.Command, this.AttachedBuilding);
	}

	protected override void RefreshValues(double value, GameCurrencies currency)
	{
        // Only the currency this upgrade is paid in triggers a redraw.
        if(currency == this.currencyToCheck)
        {
            this.Setup(this.Command, this.AttachedBuilding);
            this.SetInteractable();
        }
    }

    public void InitializeBuyAnimation()
    {
        this.GetComponent<Animator>().Play("Buy");
    }

	/// <summary>
	/// Returns the displayed value for the Upgrade menu.
	/// </summary>
	/// <returns>The displayed value.</returns>
	/// <param name="upgrade">Upgrade.</param>
	/// <param name="calculated">Calculated.</param>
	protected double GetDisplayedValue(Data.UpgradeTypes upgrade, double calculated)
	{
		// Converts raw values to display units: fractions become percent (0.25 to 25), multipliers
		// become percent gain (1.5 to 50), one-off premium items show 1, and Default or any
		// unlisted type gives NaN.
		switch (upgrade)
		{
			case Data.UpgradeTypes.Default:
                break;
			
			case Data.UpgradeTypes.SpellMeteor :
			case Data.UpgradeTypes.SpellRocket :
			case Data.UpgradeTypes.SpellFlash :
            case Data.UpgradeTypes.SpellDarkRitual:
                return calculated;
			// >> Archer
			case Data.UpgradeTypes.ArcherDPS:
			case Data.UpgradeTypes.ArcherDPC:
			return calculated;

		case Data.UpgradeTypes.CrystalShopArcherCriticalBonus:
			return calculated * 100;

			// Archer Element
		case Data.UpgradeTypes.ArcherBonusFire:
		case Data.UpgradeTypes.ArcherBonusIce:
		case Data.UpgradeTypes.ArcherBonusPoison:
		case Data.UpgradeTypes.ArcherBonusThunder:
			// Math.Round rounds halves to even, so 0.125 gives 12.5 and then 12.
			return System.Math.Round (calculated * 100);

			// Walls
		case Data.UpgradeTypes.WallHealth:
			return calculated;

		case Data.UpgradeTypes.WallResistance:
			return System.Math.Round (calculated * 100);

		case Data.UpgradeTypes.PremiumOnceCooldownReset:
		case Data.UpgradeTypes.PremiumOnceQuickReset:
		case Data.UpgradeTypes.PremiumPermanentRandomItem:
		case Data.UpgradeTypes.PremiumPermanentCatchHints:
			// A constant 1 makes current and next values equal, so the shown gain is 0.
			return 1;
			
		case Data.UpgradeTypes.PremiumPermanentCombatBuff:
			return (calculated - 1) * 100;

			// Crystal Shop
			case Data.UpgradeTypes.CrystalShopSpellDuration:
				return calculated * 100;

			case Data.UpgradeTypes.PremiumPermanentOfflineLimit:
				return calculated;

		case Data.UpgradeTypes.CrystalShopIncreaseDamage:
		case Data.UpgradeTypes.CrystalShopIncreaseHealth:
			// Values below 1 are clamped to 0 instead of showing a negative percent; 0.9 gives 0.
			return System.Math.Max (0, calculated - 1) * 100;

		case Data.UpgradeTypes.CrystalShopReduceUpgradeCost:
			return calculated * 100;

		case Data.UpgradeTypes.CrystalShopStartAtLaterLevel:
			return calculated;

		case Data.UpgradeTypes.CrystalShopIncreaseCrystals:
			return calculated * 100;

			// Clicker Upgrades
			case Data.UpgradeTypes.ClickerPPC:
			case Data.UpgradeTypes.ClickerPPS:
			case Data.UpgradeTypes.ClickerPPF:
			case Data.UpgradeTypes.ClickerReward:
			return calculated;

		}

        // Reached by Default, which breaks out of the switch, and by any type not listed.
        return double.NaN;
	}
}
