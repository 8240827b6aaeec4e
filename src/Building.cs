/*
 * Represents a town building. It maps its type to the currency it costs and produces, creates its
 * upgrade data and unlock information on first use, and wires its button. A click opens the
 * attached screen once the building is unlocked, or the reset popup for the Crystal type. For
 * types with a quick upgrade button, an AvailabiltiyChecker rechecks affordability on each change
 * in the required currency, shows or hides the upgrade star and buys upgrades on a long click.
 * Press, tick and release show, fill and fade a feedback element. Changes to the upgrade data are
 * forwarded through the four DataChanged callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using System.Collections.Generic;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

public class Building : MonoBehaviour 
{
	/// <summary>
	/// Tracks whether a quick upgrade is affordable. InvokeCheck stores the batch count and price
	/// that InvokeUpgrade later spends, so a check must come before an upgrade. The constructor
	/// subscribes to GameResources.OnValueChanged, and Building.OnDestroy unsubscribes.
	/// </summary>
	private class AvailabiltiyChecker
	{
		public delegate void CheckerEvent(bool check);
		public event CheckerEvent Checked;
		public event CheckerEvent Bought;
		public bool IsAvailable
		{
			get;
			private set;
		}
		private int upgradeTimes;
		private double upgradePrice;
		private Building building;
		private readonly List<Data.UpgradeTypes> supported = new List<Data.UpgradeTypes>();

		public AvailabiltiyChecker(Building building)
		{
			this.building = building;
			// ClickerPPF is left out of every affordability check.
			supported.AddRange(building.BuildingData.SupportedUpgrades.Where(d => d != Data.UpgradeTypes.ClickerPPF));
			GameResources.OnValueChanged += InvokeCheck;
		}

		public void InvokeCheck(double availableCurrency, GameCurrencies currency)
		{
			// Changes in other currencies are ignored because the upgrade is paid only in the
			// required currency.
			if(currency != building.RequiredCurrency)
			{
				return;
			}

			// A count above zero means buying that many levels of each type at once; zero or less
			// means buying single levels.
			upgradeTimes = UIScreen.UpgradeTimesCount;
			IsAvailable = false;
			upgradePrice = 0.0;
			if(building.Unlock.HasBeenBought)
			{
				Data d = building.BuildingData;
				if(upgradeTimes > 0)
				{
					// Sums the batch prices and stops once the sum exceeds the budget. For
					// example, prices 30 and 50 with 70 available reach 80, which is not
					// affordable. A partial sum is never spent, because it only arises when the
					// batch is unaffordable.
					foreach(Data.UpgradeTypes type in supported)
					{
						upgradePrice += Values.ResourcePrice(ValueMediators.Player, d, type, upgradeTimes, building.ProducedCurrency);
						if(upgradePrice > availableCurrency)
						{
							break;
						}
					}

					IsAvailable = upgradePrice <= availableCurrency;
				}
				else
				{
					IsAvailable = false;
					// Affordable as soon as any one type's single level fits the budget.
					foreach(Data.UpgradeTypes type in supported)
					{
						IsAvailable = Values.ResourcePrice(ValueMediators.Player, d, type, 1, building.ProducedCurrency) <= availableCurrency;
						if(IsAvailable)
						{
							break;
						}
					}
				}
			}

			if(Checked != null)
			{
				Checked(IsAvailable);
			}
		}

		public void InvokeUpgrade()
		{
			// Relies on the state from the last InvokeCheck; nothing is bought if that check
			// failed.
			if(IsAvailable)
			{
				Data d = building.BuildingData;
				UIScreenList screen = (UIScreenList)ScreenController.Instance.Get(building.AttachedScreen);
				if(upgradeTimes > 0)
				{
					// Pays the summed price from the last check in one step, then upgrades each
					// type listed by the attached screen by the batch count.
					GameResources.Add(-upgradePrice, building.RequiredCurrency);
					foreach(Data.UpgradeTypes type in screen.ListItemsCommand)
					{
						d.Upgrade(type, upgradeTimes);
					}
				}
				else
				{
					// Greedy loop. Each pass buys one level of the cheapest type affordable at the
					// current prices and balance, and the loop repeats until nothing is
					// affordable. For example, with 100 available and prices 40 and 70, it buys
					// the 40 level first, then prices again with 60 left.
					bool loop = true;
					Data.UpgradeTypes upgradeType = Data.UpgradeTypes.Default;
					while(loop)
					{
						loop = false;
						// If minPrice is still MaxValue, no type was affordable in this pass, and
						// the loop ends.
						double minPrice = double.MaxValue;
						foreach(Data.UpgradeTypes type in screen.ListItemsCommand)
						{
							double p = Values.ResourcePrice(ValueMediators.Player, d, type, 1, building.ProducedCurrency);
							if(p < minPrice && p <= GameResources.Get(building.RequiredCurrency))
							{
								minPrice = p;
								upgradeType = type;
							}
						}
						
						if(minPrice != double.MaxValue)
						{
							GameResources.Add(-minPrice, building.RequiredCurrency);
							d.Upgrade(upgradeType, 1);
							loop = true;
						}
					}
				}

				if(Bought != null)
				{
					Bought(true);
				}
			}
		}
	}

	public delegate void DataChanged(Data data);
	public DataChanged OnClickerChanged;
	public DataChanged OnArcherChanged;
	public DataChanged OnMageChanged;
		public DataChanged OnWallChanged;
	public BuildingTypes BuildingType;
	public Screens AttachedScreen;
	private Data data;
	private UnlockInformation unlock;
	private AvailabiltiyChecker checker;
	/// <summary>
	/// Shared by all buildings and fetched from ModuleManager the first time a priced unlock is
	/// built.
	/// </summary>
	private static IFormulaEvaluatorModule evaluator;
	public Spine.Unity.SkeletonGraphic spineUpgradeStar;
	/// <summary>
	/// Seconds until the star's next animation. It stays zero when there is no star, and the
	/// short-circuit in Update then never touches the null star.
	/// </summary>
	private float animationPauseTimer;
	private UIBuildingUpgradeFeedback feedback;
	
	public bool IsAvailable
	{
		get
		{
			// Any type that InitializeUnlockInformation does not handle keeps a null Unlock and is
			// never available.
			return Unlock == null ? false : Unlock.HasBeenBought;
		}
	}
	
	public GameCurrencies RequiredCurrency
	{
		get
		{
			// The four producers are paid in gold, while the academies and the wall are paid in
			// the resources those producers make.
			switch(BuildingType)
			{
			case BuildingTypes.GemMine:
			case BuildingTypes.GoldMine:
			case BuildingTypes.StonePit:
			case BuildingTypes.Lumberjack:
				return GameCurrencies.Gold;

			case BuildingTypes.PremiumShop:
				return GameCurrencies.Premium;

			case BuildingTypes.CrystalShop:
				return GameCurrencies.Crystal;

			case BuildingTypes.MagesAcademy:
				return GameCurrencies.Gems;

			case BuildingTypes.Wall:
				return GameCurrencies.Stone;

			case BuildingTypes.ArchersAcademy:
				return GameCurrencies.Wood;

			default:
				return GameCurrencies.Default;
			}
		}
	}
	
	public GameCurrencies ProducedCurrency
	{
		get
		{
			switch(BuildingType)
			{
			case BuildingTypes.Lumberjack:
				return GameCurrencies.Wood;

			case BuildingTypes.GoldMine:
				return GameCurrencies.Gold;

			case BuildingTypes.GemMine:
				return GameCurrencies.Gems;

			case BuildingTypes.StonePit:
				return GameCurrencies.Stone;

			default:
				return GameCurrencies.Default;
			}
		}
	}
	
	public Data BuildingData
	{
		get
		{
			// Created on first access, so the data is usable before Awake runs. Types without a
			// case, such as Dungeon or TrophyHall, get null.
			InitializeData();
			return data;
		}
	}
	
	public UnlockInformation Unlock
	{
		get
		{
			InitializeUnlockInformation();
			return unlock;
		}
		set
		{
			// Only the Crystal building's unlock may be replaced from outside; any other type
			// throws.
			if(BuildingType == BuildingTypes.Crystal)
			{
				unlock = value;
			}
			else
			{
				throw new Exception("Setting the unlock information for " + BuildingType + " is not allowed!");
			}
		}
	}
	
	public MonoBehaviour Parent
	{
		get;
		set;
	}
	
	private Image Icon
	{
		get
		{
			return GetComponent<Image>();
		}
	}

	private Image IconUnavailable
	{
		get
		{
			return transform.GetChild(0).GetComponent<Image>(); 
		}
	}

	public bool HasBuiltState
	{
		get
		{
			// These types never play the Unbuilt state in Refresh.
			return !(BuildingType == BuildingTypes.GoldMine || 
			         BuildingType == BuildingTypes.TrophyHall ||
			         BuildingType == BuildingTypes.Dungeon ||
			         BuildingType == BuildingTypes.Wall ||
			         BuildingType == BuildingTypes.CrystalShop ||
			         BuildingType == BuildingTypes.PremiumShop ||
			         BuildingType == BuildingTypes.Crystal);
		}
	}

	public bool HasQuickUpgradeButton
	{
		get
		{
			switch(BuildingType)
			{
			case BuildingTypes.Wall:
			case BuildingTypes.GemMine:
			case BuildingTypes.ArchersAcademy:
			case BuildingTypes.MagesAcademy:
			case BuildingTypes.GoldMine:
			case BuildingTypes.StonePit:
			case BuildingTypes.Lumberjack:
				return true;
			}
			return false;
		}
	}

	private void OnEnable()
	{
		MenuController.Instance.OnPopupOpen += SetInteractable;
		MenuController.Instance.OnPopupClose += SetInteractable;
		MonsterController.Instance.OnCatchEnabled += SetInteractable;
		MonsterController.Instance.OnCatchDisabled += SetInteractable;
	}

	private void OnDisable()
	{
		MenuController.Instance.OnPopupOpen -= SetInteractable;
		MenuController.Instance.OnPopupClose -= SetInteractable;
		MonsterController.Instance.OnCatchEnabled -= SetInteractable;
		MonsterController.Instance.OnCatchDisabled -= SetInteractable;
	}

	public virtual void Awake()
	{
		InitializeUnlockInformation();
		BuildingButton btn = GetComponent<BuildingButton>();
		// Removes every earlier click listener so a click runs only PerformClick. A white disabled
		// color means disabling the button adds no tint.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(PerformClick);
		ColorBlock c = btn.colors;
		c.disabledColor = Color.white;
		btn.colors = c;

		if(HasQuickUpgradeButton)
		{
			checker = new AvailabiltiyChecker(this);
			if(spineUpgradeStar != null)
			{
				// The integer Random.Range excludes 3, so the first star animation comes after 1
				// or 2 seconds.
				animationPauseTimer = UnityEngine.Random.Range(1, 3);
				checker.Checked += (bool available) =>
				{
					// The star shows only when the upgrade is affordable, the building is bought
					// and the tutorial is finished. When the upgrade is unaffordable, the parent
					// Animator goes back to Normal.
					spineUpgradeStar.gameObject.SetActive(available && Unlock.HasBeenBought && CraftClicker.Tutorial.TutorialController.Instance.Finished);
					if(!available)
					{
						transform.parent.GetComponent<Animator>().Play("Normal");
					}
				};
			}

			btn.onTick.AddListener(OnLongClickButtonTick);
			btn.onPress.AddListener(OnPress);
			btn.onRelease.AddListener(OnRelease);
			// The feedback listener is added before checker.InvokeUpgrade, so checker.IsAvailable
			// is read before the purchase, whose currency change rechecks it.
			btn.onLongClick.AddListener(() =>
			{
				if(checker.IsAvailable)
				{
					transform.parent.GetComponent<Animator>().SetTrigger("LongClick");
					feedback.Add(UIScreen.UpgradeTimesCount);
				}
				else
				{
					// Ends the press when the upgrade turns out to be unaffordable.
					btn.OnPointerUp(null);
				}
			});
			btn.onLongClick.AddListener(checker.InvokeUpgrade);
		}
	}

	protected virtual void OnDestroy()
	{
		if(checker != null)
		{
			// Detaches the checker from the static currency event so it stops running for a
			// destroyed building.
			GameResources.OnValueChanged -= checker.InvokeCheck;
		}
	}

	private void Update()
	{
		if(animationPauseTimer > 0.0f && spineUpgradeStar.gameObject.activeSelf)
		{
			animationPauseTimer -= Time.deltaTime;
			if(animationPauseTimer <= 0.0f)
			{
				spineUpgradeStar.AnimationState.SetAnimation(0, "animation", false);
				// The next pause is 2.0 to 3.9 s in 0.1 s steps, since Range(0, 20) yields 0 to
				// 19.
				animationPauseTimer = 2.0f + UnityEngine.Random.Range(0, 20) / 10.0f;
			}
		}
	}

	private void InitializeData()
	{
		// Runs once. The four upgradable kinds route value changes to Trigger, while the shops get
		// no handler.
		if(data == null)
		{
			switch(BuildingType)
			{
			case BuildingTypes.Wall:
				data = new DataWall();
				data.OnValueChanged += Trigger;
				break;

			case BuildingTypes.ArchersAcademy:
				data = new DataArcher();
				data.OnValueChanged += Trigger;
				break;

			case BuildingTypes.MagesAcademy:
				data = new DataMage();
				data.OnValueChanged += Trigger;
				break;

			case BuildingTypes.GemMine:
			case BuildingTypes.GoldMine:
			case BuildingTypes.Lumberjack:
			case BuildingTypes.StonePit:
				data = new DataClicker(ProducedCurrency);
				data.OnValueChanged += Trigger;
				break;

			case BuildingTypes.PremiumShop:
				data = new DataShop(true);
				break;

			case BuildingTypes.CrystalShop:
				data = new DataShop(false);
				break;
			}
		}
	}

	private void InitializeUnlockInformation()
	{
		if(unlock == null)
		{
			switch(BuildingType)
			{
			case BuildingTypes.Wall:
			case BuildingTypes.GemMine:
			case BuildingTypes.ArchersAcademy:
			case BuildingTypes.MagesAcademy:
			case BuildingTypes.StonePit:
			case BuildingTypes.Lumberjack:
				if(evaluator == null)
				{
					evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
				}
				// The price comes from the formula named "unlockPrice" plus the type name and is
				// charged in the building's required currency.
				unlock = new UnlockInformation(BuildingType.ToString(), new PriceInformation[]{new PriceInformation(RequiredCurrency, evaluator.Evaluate("unlockPrice" + BuildingType.ToString()))});
				break;

			case BuildingTypes.Crystal:
				if(evaluator == null)
				{
					evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
				}
				unlock = new UnlockInformation(BuildingType.ToString(), new PriceInformation[]{new PriceInformation(GameCurrencies.Gold, evaluator.Evaluate("gameResetPriceGold"))});
				break;

			case BuildingTypes.CrystalShop:
			case BuildingTypes.GoldMine:
			case BuildingTypes.PremiumShop:
			case BuildingTypes.Dungeon:
			case BuildingTypes.TrophyHall:
			case BuildingTypes.TrapShop:
				// Free types are bought at creation and have an empty price list.
				unlock = new UnlockInformation(BuildingType.ToString(), new PriceInformation[0]);
				unlock.Buy();
				break;
			}
		}
	}

	private void Trigger(Data d)
	{
		// All four callbacks are raised on every change, whatever kind of Data changed.
		if(OnArcherChanged != null)
		{
			OnArcherChanged(d);
		}

		if(OnMageChanged != null)
		{
			OnMageChanged(d);
		}

		if(OnClickerChanged != null)
		{
			OnClickerChanged(d);
		}

		if(OnWallChanged != null)
		{
			OnWallChanged(d);
		}
	}

	public virtual void PerformClick()
	{
		if(BuildingType == BuildingTypes.Crystal)
		{
			MenuController.Instance.ShowPopup(Popups.Reset);
		}
		else if(IsAvailable)
		{
			MenuController.Instance.OpenScreen(AttachedScreen);
		}
	}

	private void OnPress()
	{
		BuildingButton btn = GetComponent<BuildingButton>();
		// No feedback is created when the upgrade is unaffordable and long clicks are disabled.
		// OnRelease and OnLongClickButtonTick then return early.
		if(!checker.IsAvailable && !btn.IsLongClickEnabled)
		{
			return;
		}

		feedback = UIBuildingUpgradeFeedback.Create();
		feedback.transform.SetParent(transform, false);
		Vector3 mousePosition = Input.mousePosition;
		mousePosition.z = 0.0f;
		feedback.transform.position = mousePosition;
	}

	private void OnRelease()
	{
		if(!feedback)
		{
			return;
		}

		feedback.FadeOut();
		feedback = null;
	}

	private void OnLongClickButtonTick(float normalizedTime)
	{
		// The fill advances only while the feedback exists and the upgrade stays affordable.
		if(!feedback || !checker.IsAvailable)
		{
			return;
		}
		
		feedback.SetDurationFill(normalizedTime);
	}

	private void SetInteractable(bool interactable)
	{
		// The flag is inverted: true disables the button and false enables it.
		GetComponent<BuildingButton>().interactable = !interactable;
	}

	public void SendMessageToTrigger(string message)
	{
		if(Parent != null)
		{
			Parent.SendMessage(message);
		}
	}

	public void Refresh()
	{
		// Dungeon and Crystal buildings are left unchanged.
		if(BuildingType == BuildingTypes.Dungeon)
		{
		}
		else if(BuildingType != BuildingTypes.Crystal)
		{
			Animator a = GetComponent<Animator>();
			if(a != null && a.runtimeAnimatorController != null && a.isInitialized)
			{
				// Unbuilt plays only for a type with a built state that is not yet unlocked;
				// otherwise the state named after the type plays. The checks above keep Play off
				// an Animator that has no controller or is not initialized.
				a.Play(IsAvailable || !HasBuiltState ? BuildingType.ToString() : "Unbuilt");
			}
		}
	}

	public void RefreshUpgradeStar()
	{
		if(checker != null)
		{
			// Recomputes availability from the current balance, outside the currency change event.
			checker.InvokeCheck(GameResources.Get(RequiredCurrency), RequiredCurrency);
		}
	}

	/// <summary>
	/// Clicker upgrades need the currency to pick the producer. An unmapped pair, including a
	/// clicker upgrade with any other currency, throws ArgumentException.
	/// </summary>
	public static BuildingTypes GetBuildingTypeForUpgradeType(Data.UpgradeTypes upgrade, GameCurrencies currency = GameCurrencies.Default)
	{
		switch(upgrade)
		{
		case Data.UpgradeTypes.SpellMeteor:
		case Data.UpgradeTypes.SpellRocket:
		case Data.UpgradeTypes.SpellFlash:
		case Data.UpgradeTypes.SpellDarkRitual:
			return BuildingTypes.MagesAcademy;

		case Data.UpgradeTypes.ArcherDPS:
		case Data.UpgradeTypes.ArcherDPC:
		case Data.UpgradeTypes.ArcherBonusFire:
		case Data.UpgradeTypes.ArcherBonusIce:
		case Data.UpgradeTypes.ArcherBonusPoison:
		case Data.UpgradeTypes.ArcherBonusThunder:
			return BuildingTypes.ArchersAcademy;

		case Data.UpgradeTypes.WallHealth:
		case Data.UpgradeTypes.WallResistance:
			return BuildingTypes.Wall;

		case Data.UpgradeTypes.PremiumOnceCooldownReset:
		case Data.UpgradeTypes.PremiumOnceQuickReset:
		case Data.UpgradeTypes.PremiumPermanentCombatBuff:
		case Data.UpgradeTypes.PremiumPermanentRandomItem:
		case Data.UpgradeTypes.PremiumPermanentOfflineLimit:
		case Data.UpgradeTypes.PremiumPermanentCatchHints:
			return BuildingTypes.PremiumShop;

		case Data.UpgradeTypes.CrystalShopIncreaseDamage:
		case Data.UpgradeTypes.CrystalShopIncreaseHealth:
		case Data.UpgradeTypes.CrystalShopArcherCriticalBonus:
		case Data.UpgradeTypes.CrystalShopStartAtLaterLevel:
		case Data.UpgradeTypes.CrystalShopSpellDuration:
		case Data.UpgradeTypes.CrystalShopReduceUpgradeCost:
		case Data.UpgradeTypes.CrystalShopIncreaseCrystals:
			return BuildingTypes.CrystalShop;

		case Data.UpgradeTypes.ClickerPPC:
		case Data.UpgradeTypes.ClickerPPS:
		case Data.UpgradeTypes.ClickerPPF:
		case Data.UpgradeTypes.ClickerReward:
			switch(currency)
			{
			case GameCurrencies.Wood: return BuildingTypes.Lumberjack;
			case GameCurrencies.Stone: return BuildingTypes.StonePit;
			case GameCurrencies.Gold: return BuildingTypes.GoldMine;
			case GameCurrencies.Gems: return BuildingTypes.GemMine;
			}
			break;
		}
		
		throw new ArgumentException("Unable to find a building type for upgrade = " + upgrade + " and currency = " + currency + "!");
	}
}
