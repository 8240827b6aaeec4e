/*
 * Stores clicker upgrade levels for one produced currency. Save keys include that currency, so
 * instances for different currencies keep separate levels. ClickerPPF and ClickerReward are held
 * at one shared level: reads return the higher of the two, and writes set both. Values and prices
 * come from formulas whose names are built from the type, the currency and the level.
 */
using Alvario.Modules.Core;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controlls clicker data.
/// </summary>
public class DataClicker : Data
{
    public DataClicker(GameCurrencies currency)
	{
        // Must be set before Load, because the save keys include this currency.
        ProducedCurrency = currency;
		InitializeSupported();
		InitializeUpgradeInformation();
		Load();
	}

    public GameCurrencies ProducedCurrency { get; private set; }

	// -- methods

	protected override void InitializeSupported()
	{
		supported = new List<UpgradeTypes>()
			{
				UpgradeTypes.ClickerPPC,
				UpgradeTypes.ClickerPPF,
				UpgradeTypes.ClickerPPS,
                UpgradeTypes.ClickerReward,
			};
	}

    public override int GetLevel(UpgradeTypes type)
    {
        if (IsSupportedType(type))
        {
            if (type == UpgradeTypes.ClickerPPF ||type == UpgradeTypes.ClickerReward)
            {
                // Returns the larger of the two stored levels, so saved values that differ resolve
                // to the higher one.
                return Mathf.Max(base.GetLevel(UpgradeTypes.ClickerPPF), base.GetLevel(UpgradeTypes.ClickerReward));
            }

            return base.GetLevel(type);
        }

        throw UnsupportedUpgradeType(type);
    }

    public override void SetLevel(UpgradeTypes type, int level = 1)
    {
        if(IsSupportedType(type))
        {
            if (type == UpgradeTypes.ClickerPPF || type == UpgradeTypes.ClickerReward)
            {
                // Two separate writes, each of which saves and notifies. Between them, only
                // ClickerPPF has the new level.
                base.SetLevel(UpgradeTypes.ClickerPPF, level);
                base.SetLevel(UpgradeTypes.ClickerReward, level);
            }
            else
            {
                base.SetLevel(type, level);
            }
        }
        else
        {
            throw UnsupportedUpgradeType(type);
        }
    }

    public override void Upgrade(UpgradeTypes type, int levels = 1)
    {
        if (IsSupportedType(type))
        {
            if (type == UpgradeTypes.ClickerPPF || type == UpgradeTypes.ClickerReward)
            {
                // Starts from the higher of the pair. With PPF at 3 and Reward at 2, upgrading by
                // 1 sets both to 4.
                int curLevel = GetLevel(type);
                base.SetLevel(UpgradeTypes.ClickerPPF, curLevel + levels);
                base.SetLevel(UpgradeTypes.ClickerReward, curLevel + levels);
            }
            else
            {
                base.Upgrade(type, levels);
            }
        }
        else
        {
            throw UnsupportedUpgradeType(type);
        }
    }

	public override double GetValue(UpgradeTypes type, int level = -1)
	{
		if(IsSupportedType(type))
		{
            if (level == -1)
            {
                level = GetLevel(type);
            }

            // Formula names get a Gold suffix only for the gold currency. ClickerPPS at level 3
            // evaluates "ClickerPPSGold(3)" for gold and "ClickerPPS(3)" for any other currency.
            string postFix = ProducedCurrency == GameCurrencies.Gold ? "Gold" : string.Empty;
			
			switch(type)
			{
				case UpgradeTypes.ClickerPPS:
                    // Only PPS short-circuits to 0 below level 1. The other three types are
                    // evaluated even at level 0.
                    if (level < 1)
                    {
                        return 0;
                    }

                    return Evaluator.Evaluate(type + postFix + "(" + level + ")");
				case UpgradeTypes.ClickerPPC:
                    return Evaluator.Evaluate(type + postFix + "(" + level + ")");
				case UpgradeTypes.ClickerPPF:
                    return Evaluator.Evaluate(type + postFix + "(" + level + ")");
                case UpgradeTypes.ClickerReward:
                    return Evaluator.Evaluate(type + postFix + "(" + level + ")");
			}

			return 0;
		}
		
		throw UnsupportedUpgradeType(type);
	}

    public override double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = GameCurrencies.Default)
    {
        if (IsSupportedType(type))
        {
            // The price follows the currencyProducedByBuilding argument, not ProducedCurrency.
            return GetResourceUpgradePrice(type, level, currencyProducedByBuilding) * priceFactor;
        }

        throw UnsupportedUpgradeType(type);
    }

    public override void Save()
    {
        if (supported != null)
        {
            foreach (UpgradeInfo info in upgrades)
            {
                // For example, the key for ClickerPPC on a gold instance is
                // "Upgrade_ClickerPPCGold".
                PlayerPrefs.SetInt(info.GetSaveFlag() + ProducedCurrency.ToString(), info.Level);
            }
        }
    }

    public override void Load()
    {
        if (supported != null)
        {
            foreach (UpgradeInfo info in upgrades)
            {
                info.Level = PlayerPrefs.GetInt(info.GetSaveFlag() + ProducedCurrency.ToString(), 0);
            }

            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }
    }

    private static double GetResourceUpgradePrice(UpgradeTypes type, int level, GameCurrencies resource)
    {
        // Levels of zero or below cost nothing and skip the evaluator.
        if (level <= 0)
        {
            return 0;
        }

        // ClickerPPS at level 4 for Gold evaluates "ResourceClickerPPSUpgradePriceGold(4)".
        return Evaluator.Evaluate(string.Format("Resource{0}UpgradePrice{1}({2})", type, resource, level));
    }
}
