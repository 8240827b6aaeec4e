/*
 * Stores archer upgrade levels and computes their prices and values by evaluating named formulas
 * with the level inserted as text. The constructor sets up the supported types, builds their
 * entries and loads saved levels, in that order.
 */
using Alvario.Modules.Core;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controlls archer data.
/// </summary>
public class DataArcher : Data
{
	public DataArcher()
	{
		InitializeSupported();
		InitializeUpgradeInformation();
		// Load needs the entries built on the line before; otherwise there would be no levels to
		// fill.
		Load();
	}

	protected override void InitializeSupported()
	{
		supported = new List<UpgradeTypes>()
			{
				UpgradeTypes.ArcherDPS,
				UpgradeTypes.ArcherDPC,

				UpgradeTypes.ArcherBonusFire,
				UpgradeTypes.ArcherBonusIce,
				UpgradeTypes.ArcherBonusPoison,
				UpgradeTypes.ArcherBonusThunder
			};
	}
	
	// -- methods
	
	public override double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = GameCurrencies.Default)
	{
		if(IsSupportedType(type))
		{
			switch(type)
			{
				case UpgradeTypes.ArcherDPS:
                if (level < 1)
                {
                    // Below level 1, every archer type costs the base resource price instead of
                    // using its level formula.
                    return Evaluator.Evaluate("resourcePriceBase") * priceFactor;
                }

                return Evaluator.Evaluate("GetArcherDPSUpgradePrice(" + level + ")") * priceFactor;
				case UpgradeTypes.ArcherDPC:
                if (level < 1)
                {
                    return Evaluator.Evaluate("resourcePriceBase") * priceFactor;
                }

                return Evaluator.Evaluate("GetArcherDPCUpgradePrice(" + level + ")") * priceFactor;
				// The four elemental bonuses share one price formula.
				case UpgradeTypes.ArcherBonusFire:
				case UpgradeTypes.ArcherBonusIce:
				case UpgradeTypes.ArcherBonusPoison:
				case UpgradeTypes.ArcherBonusThunder:
                if (level < 1)
                {
                    return Evaluator.Evaluate("resourcePriceBase") * priceFactor;
                }

                return Evaluator.Evaluate("GetArcherBonusUpgradePrice(" + level + ")") * priceFactor;
			}
			
			// Reached only if a supported type has no case above.
			return 0;
		}

		throw UnsupportedUpgradeType(type);
	}

	public override double GetValue(UpgradeTypes type, int level = -1)
	{
		// The -1 lookup runs before the support check, so for an unsupported type the exception
		// comes from GetLevel.
		if(level == -1)
		{
			level = GetLevel(type);
		}
		
		if(IsSupportedType(type))
		{
			switch(type)
			{
				case UpgradeTypes.ArcherBonusFire:
				case UpgradeTypes.ArcherBonusIce:
				case UpgradeTypes.ArcherBonusPoison:
				case UpgradeTypes.ArcherBonusThunder:
                    return Evaluator.Evaluate("GetArcherBonus(" + level + ")");
				case UpgradeTypes.ArcherDPC:
					// At level 1 or below, damage per click is 1. The default branch returns 0 at
					// those levels, and otherwise builds the formula name from the type, so
					// ArcherDPS at level 3 evaluates "GetArcherDPS(3)".
					return level <= 1 ? 1 : Evaluator.Evaluate("GetArcherDPC(" + level + ")");
				default:
					return level <= 1 ? 0 : Evaluator.Evaluate("Get" + type.ToString() + "(" + level + ")");
			}
		}
		
		throw UnsupportedUpgradeType(type);
	}
}
