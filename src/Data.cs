/*
 * Holds upgrade levels for one group of upgrade types and leaves prices and values to subclasses.
 * A subclass constructor must fill supported in InitializeSupported before
 * InitializeUpgradeInformation runs, because that method loops over supported and builds one
 * UpgradeInfo per type. Load then reads each level from PlayerPrefs. Later changes go through
 * SetLevel or Upgrade, which call Changed to write every level back and raise OnValueChanged.
 * Static helpers map upgrade types to currencies, spells, names, category strings and display
 * groups, and a lazily fetched formula evaluator is shared by all subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

/// <summary>
/// Base class for data.
/// </summary>
public abstract class Data
{
	// -- fields
	
	//event
	public delegate void ChangedEvent(Data d);
	/// <summary>
	/// Raised by Changed after saving and by Load after reading, with the instance whose levels
	/// changed.
	/// </summary>
	public ChangedEvent OnValueChanged;
	//scheme
	private static IFormulaEvaluatorModule evaluator;
	//info
	protected List<UpgradeInfo> upgrades = new List<UpgradeInfo>();
	
	// -- enums
	
	public enum UpgradeTypes
	{
		/// <summary>
		/// UpgradeInfo uses the integer value of each member as the row index into the unlock
		/// sheet, and save keys use the member name. Reordering, inserting or renaming members
		/// therefore changes which unlock row a type reads or which saved level it finds.
		/// </summary>
		Default = 0,
        //SPELLS
		SpellMeteor,
		SpellRocket,
		SpellFlash,
		SpellDarkRitual,
        //ARCHER
		ArcherDPC,
		ArcherDPS,
		ArcherBonusFire,
		ArcherBonusIce,
		ArcherBonusPoison,
		ArcherBonusThunder,
        //WALL
		WallHealth,
		WallResistance,
        //PREMIUM
		PremiumOnceCooldownReset,
		PremiumOnceQuickReset,
		PremiumPermanentCombatBuff,
		PremiumPermanentRandomItem,
		PremiumPermanentOfflineLimit,
		PremiumPermanentCatchHints,
        //CRYSTAL SHOP
		CrystalShopIncreaseDamage,
		CrystalShopIncreaseHealth,
		CrystalShopArcherCriticalBonus,
		CrystalShopStartAtLaterLevel,
		CrystalShopSpellDuration,
		CrystalShopReduceUpgradeCost,
		CrystalShopIncreaseCrystals,
        //CLICKER
		ClickerPPC,
		ClickerPPS,
		ClickerPPF,
        ClickerReward,
    }
	
	// -- methods

    protected abstract void InitializeSupported();
    /// <summary>
    /// Subclasses return the price of the given level, multiplied by priceFactor. Only subclasses
    /// that read currencyProducedByBuilding use that argument.
    /// </summary>
    public abstract double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = GameCurrencies.Default);
    /// <summary>
    /// The default of -1 stands for the stored level, which the subclasses shown look up through
    /// GetLevel.
    /// </summary>
    public abstract double GetValue(UpgradeTypes type, int level = -1);

	protected void InitializeUpgradeInformation()
	{
		// Builds the list only once. A second call keeps the existing entries and their levels,
		// and supported must already be set or the loop throws.
		if (upgrades.Count == 0)
		{
			foreach (UpgradeTypes t in supported)
			{
				upgrades.Add(new UpgradeInfo(t));
			}
		}
	}

	public bool IsSupportedType(UpgradeTypes type)
	{
		// A null supported list reports every type as unsupported instead of throwing.
		return supported != null && supported.Contains(type);
	}

	/// <summary>
	/// Linear search that returns null when no entry matches. Callers check IsSupportedType first,
	/// which relies on upgrades holding an entry for every supported type.
	/// </summary>
	protected UpgradeInfo GetInfo(UpgradeTypes type)
	{
		foreach (UpgradeInfo i in upgrades)
		{
			if (i.Upgrade == type)
			{
				return i;
			}
		}

		return null;
	}
	
	protected void Changed()
	{
		// Writes all levels before notifying, so listeners run after the new values are in
		// PlayerPrefs.
		Save();
		if (OnValueChanged != null)
		{
			OnValueChanged(this);
		}
	}
	
	public virtual int GetLevel(UpgradeTypes type)
	{
		if (IsSupportedType(type))
		{
			return GetInfo(type).Level;
		}

		// The helper only builds the exception, so the throw stays here at the call site.
		throw UnsupportedUpgradeType(type);
	}
	
	public virtual void SetLevel(UpgradeTypes type, int level)
	{
		if(IsSupportedType(type))
		{
			GetInfo(type).Level = level;
			// Each call saves every level of this instance, not just the one that changed.
			Changed();
		}
		else
		{
			throw UnsupportedUpgradeType(type);
		}
	}

	public virtual void Upgrade(UpgradeTypes type, int levels = 1)
	{
		if(IsSupportedType(type))
		{
			// Adds to the stored level directly, so a negative count lowers it.
			GetInfo(type).Level += levels;
			Changed();
		}
		else
		{
			throw UnsupportedUpgradeType(type);
		}
	}

	/// <summary>
	/// Uses the virtual SetLevel, so subclass overrides also apply during a reset. Each SetLevel
	/// saves and notifies, and the final Changed adds one more save and notification. With four
	/// supported types, listeners are notified five times.
	/// </summary>
	public virtual void SoftReset()
	{
		//reset levels down to 0
		foreach (UpgradeTypes t in supported)
		{
			SetLevel(t, 0);
		}

		Changed();
	}
	
	public virtual bool ReachedMaxLevel(UpgradeTypes type, int level)
	{
		// The base class has no cap, so it never reports a maximum.
		return false;
	}

	public virtual int GetMaxLevel(UpgradeTypes type)
	{
		// -1 is returned to mean that there is no maximum level.
		return -1;
	}

	protected static double RoundPrice(double price)
	{
		// Rounds to the nearest multiple of ten. For example, 1234 becomes 123.4, then 123, then
		// 1230. Math.Round sends midpoints to the even neighbour: 1235 becomes 123.5, then 124,
		// then 1240, while 1225 becomes 122.5, then 122, then 1220.
		return Math.Round(price / 10) * 10;
	}

	protected Exception UnsupportedUpgradeType(UpgradeTypes type)
	{
		// The message includes this.ToString(), which gives the class name unless a subclass
		// overrides it.
		return new Exception(string.Format("Unsupported upgrade type '{0}' for '{1}'", type, this));
	}

    /// <summary>
    /// A type with no entry reads as locked.
    /// </summary>
    public bool IsUpgradeUnlocked(UpgradeTypes upgradeType)
    {
        foreach (UpgradeInfo info in upgrades)
        {
            if (info.Upgrade == upgradeType)
            {
                return info.IsUnlocked();
            }
        }

        return false;
    }

	/// <summary>
	/// A type with no entry returns 0.
	/// </summary>
	public int GetUpgradeUnlockLevel(UpgradeTypes upgradeType)
	{
		foreach (UpgradeInfo info in upgrades)
		{
			if (info.Upgrade == upgradeType)
			{
				return info.UnlockLevel;
			}
		}

		return 0;
	}

	// -- properties
	
	protected static IFormulaEvaluatorModule Evaluator
	{
		get
		{
			// Fetched on first use and kept in a static field, so every subclass shares one
			// evaluator.
			if(evaluator == null)
			{
				evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
			}
			
			return evaluator;
		}
	}

	/// <summary>
	/// Stays null until a subclass's InitializeSupported assigns it.
	/// </summary>
	protected List<UpgradeTypes> supported { get; set; }

	/// <summary>
	/// Returns the same list instance rather than a copy, so changes made by callers affect
	/// IsSupportedType.
	/// </summary>
	public List<UpgradeTypes> SupportedUpgrades { get { return supported; } }

    /// <summary>
    /// Evaluates one of two named formulas on every access, chosen by the current online flag. The
    /// result is not cached.
    /// </summary>
    public static double ResourceRecieveFactor { get { return GameController.Instance.UserIsOnline ? Evaluator.Evaluate("absenceSimulationFactorOnline") : Evaluator.Evaluate("absenceSimulationFactorOffline"); } }

    public virtual void Save()
    {
        if (supported != null)
        {
            foreach (UpgradeInfo info in upgrades)
            {
                // Keys have the form Upgrade_<TypeName>. Nothing is written while supported is
                // null.
                PlayerPrefs.SetInt(info.GetSaveFlag(), info.Level);
            }
        }
    }

    public virtual void Load()
    {
        if (supported != null)
        {
            foreach (UpgradeInfo info in upgrades)
            {
                // A missing key reads as level 0.
                info.Level = PlayerPrefs.GetInt(info.GetSaveFlag(), 0);
            }

            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Default, and any type not listed, maps to GameCurrencies.Default.
    /// </summary>
    public static GameCurrencies GetAssociatedCurrency(Data.UpgradeTypes upgradeType)
    {
        switch(upgradeType)
        {
            case UpgradeTypes.ClickerPPC:
            case UpgradeTypes.ClickerPPS:
            case UpgradeTypes.ClickerPPF:
            case UpgradeTypes.ClickerReward:
                return GameCurrencies.Gold;
            case UpgradeTypes.ArcherDPC:
            case UpgradeTypes.ArcherDPS:
            case UpgradeTypes.ArcherBonusFire:
            case UpgradeTypes.ArcherBonusIce:
            case UpgradeTypes.ArcherBonusPoison:
            case UpgradeTypes.ArcherBonusThunder:
                return GameCurrencies.Wood;
            case UpgradeTypes.SpellMeteor:
            case UpgradeTypes.SpellRocket:
            case UpgradeTypes.SpellFlash:
            case UpgradeTypes.SpellDarkRitual:
                return GameCurrencies.Gems;
            case UpgradeTypes.WallHealth:
            case UpgradeTypes.WallResistance:
                return GameCurrencies.Stone;
            case UpgradeTypes.PremiumOnceCooldownReset:
            case UpgradeTypes.PremiumOnceQuickReset:
            case UpgradeTypes.PremiumPermanentCombatBuff:
            case UpgradeTypes.PremiumPermanentRandomItem:
            case UpgradeTypes.PremiumPermanentOfflineLimit:
            case UpgradeTypes.PremiumPermanentCatchHints:
                return GameCurrencies.Premium;
            case UpgradeTypes.CrystalShopIncreaseDamage:
            case UpgradeTypes.CrystalShopIncreaseHealth:
            case UpgradeTypes.CrystalShopArcherCriticalBonus:
            case UpgradeTypes.CrystalShopStartAtLaterLevel:
            case UpgradeTypes.CrystalShopSpellDuration:
            case UpgradeTypes.CrystalShopReduceUpgradeCost:
            case UpgradeTypes.CrystalShopIncreaseCrystals:
                return GameCurrencies.Crystal;
        }

        return GameCurrencies.Default;
    }

    /// <summary>
    /// Throws for any spell other than these four.
    /// </summary>
    public static Data.UpgradeTypes GetAssociatedUpgradeType(Spells spell)
    {
        switch (spell)
        {
            case Spells.Meteor:
                return Data.UpgradeTypes.SpellMeteor;
            case Spells.Rocket:
                return Data.UpgradeTypes.SpellRocket;
            case Spells.Flash:
                return Data.UpgradeTypes.SpellFlash;
            case Spells.DarkRitual:
                return Data.UpgradeTypes.SpellDarkRitual;
        }

        throw new Exception("Unable to resolve spell to an upgrade type! " + spell);
    }

    /// <summary>
    /// Matches the exact, case-sensitive member name, so "archerdps" is not found here.
    /// </summary>
    public static Data.UpgradeTypes FindUpgradeTypeByName(string name)
    {
        foreach (Data.UpgradeTypes type in Enum.GetValues(typeof(Data.UpgradeTypes)))
        {
            if (name == type.ToString())
            {
                return type;
            }
        }
        
        throw new Exception("Unable to find 'UpgradeType' with name '" + name + "'!");
    }

    /// <summary>
    /// Each check tests the current value of s. Once s is replaced by a lowercase word, later
    /// checks with capitalised keys no longer match, so the first matching check wins. For example,
    /// CrystalShopArcherCriticalBonus becomes "crystal", not "archer". Every current member matches
    /// one check, but a new name with none of these substrings would come back unchanged.
    /// </summary>
    public static string GetUpgradeBaseType(UpgradeTypes type)
    {
        string s = type.ToString();
        if (s.Contains("Crystal"))
        {
            s = "crystal";
        }

        if (s.Contains("Spell"))
        {
            s = "spell";
        }

        if (s.Contains("Clicker"))
        {
            s = "clicker";
        }

        if (s.Contains("Archer"))
        {
            s = "archer";
        }

        if (s.Contains("Wall"))
        {
            s = "wall";
        }

        if (s.Contains("Premium"))
        {
            s = "premium";
        }

        if (s.Contains("Default"))
        {
            s = "default";
        }

        return s;
    }

    /// <summary>
    /// Lowercases only the member name, so the argument must already be lowercase. "archerdps"
    /// matches, but "ArcherDPS" throws.
    /// </summary>
    public static Data.UpgradeTypes ParseType(string type)
    {
        foreach (Data.UpgradeTypes t in Enum.GetValues(typeof(Data.UpgradeTypes)))
        {
            if (t.ToString().ToLower() == type)
            {
                return t;
            }
        }

        throw new Exception("Unable to find upgrade type '" + type + "'!");
    }

    /// <summary>
    /// Lists the types whose values act as multipliers; every other type returns false.
    /// </summary>
    public static bool IsFactorUpgrade(UpgradeTypes type)
    {
        switch(type)
        {
            case UpgradeTypes.ArcherBonusFire:
            case UpgradeTypes.ArcherBonusIce:
            case UpgradeTypes.ArcherBonusPoison:
            case UpgradeTypes.ArcherBonusThunder:
            case UpgradeTypes.WallResistance:
            case UpgradeTypes.PremiumPermanentCombatBuff:
            case UpgradeTypes.CrystalShopIncreaseDamage:
            case UpgradeTypes.CrystalShopIncreaseHealth:
            case UpgradeTypes.CrystalShopArcherCriticalBonus:
            case UpgradeTypes.CrystalShopSpellDuration:
            case UpgradeTypes.CrystalShopReduceUpgradeCost:
            case UpgradeTypes.CrystalShopIncreaseCrystals:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Lists the spell types and the offline limit as time-based upgrades.
    /// </summary>
    public static bool IsTimeUpgrade(UpgradeTypes type)
    {
        switch(type)
        {
            case UpgradeTypes.SpellMeteor:
            case UpgradeTypes.SpellRocket:
            case UpgradeTypes.SpellFlash:
            case UpgradeTypes.SpellDarkRitual:
            case UpgradeTypes.PremiumPermanentOfflineLimit:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only these four premium types report a description.
    /// </summary>
    public static bool HasDescription(UpgradeTypes type)
    {
        switch(type)
        {
            case UpgradeTypes.PremiumOnceCooldownReset:
            case UpgradeTypes.PremiumOnceQuickReset:
            case UpgradeTypes.PremiumPermanentRandomItem:
            case UpgradeTypes.PremiumPermanentCatchHints:
                return true;
            default:
                return false;
        }
    }

	protected class UpgradeInfo
	{
		/// <summary>
		/// Loaded once, when UpgradeInfo is first used, and shared by all instances. Trimming and
		/// removing carriage returns lets rows split on newlines and columns on semicolons.
		/// </summary>
		private static CSVSheet unlockData = new CSVSheet(false, Resources.Load<TextAsset>("Config/UpgradesUnlockLevels").text.Trim().Replace("\r", string.Empty), ';', '\n');
		private int unlockLevel;

		public UpgradeInfo(UpgradeTypes type)
		{
			Upgrade = type;
			// Reads the minLevel column at the row given by the type's integer value.
			unlockLevel = unlockData.GetInt("minLevel", (int) type);
		}

		public UpgradeTypes Upgrade { get; private set; }
		public int Level { get; set; }
		public int UnlockLevel { get { return unlockLevel; } }
		
		public string GetSaveFlag()
		{
			// DataClicker appends its currency to this key, so its levels are saved apart from
			// those of other instances.
			return string.Format("Upgrade_{0}", Upgrade);
		}

		public bool IsUnlocked()
		{
			// A type counts as unlocked once the highest level reached equals its unlock level or
			// goes past it. With an unlock level of 5, reaching level 5 unlocks it.
			return FightController.Instance.HighestLevelAchieved >= unlockLevel;
		}
	}
}
