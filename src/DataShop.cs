/*
 * Serves two upgrade shops from one class. The constructor flag picks the premium or the crystal
 * upgrade list and records the instance in the matching static field. Prices and values come from
 * formulas named after the upgrade type, and levels are handled in one of three ways: a fixed
 * level 0, an uncapped level, or a cap read from a "shopMaximum" formula. Above the cap, prices
 * throw while values are clamped, and SetLevel refuses any level past it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataShop : Data {
    public static DataShop InstancePremium;
    public static DataShop InstanceCrystal;

    private bool isPremium;

    public DataShop(bool isPremium) {
        // The flag must be assigned before InitializeSupported, which reads it to choose the list.
        this.isPremium = isPremium;
        InitializeSupported();
        InitializeUpgradeInformation();
        Load();

        // Each construction replaces the previous instance of the same kind in its static field.
        if (isPremium) {
            InstancePremium = this;
        }
        else {
            InstanceCrystal = this;
        }
    }

    protected override void InitializeSupported() {
        if(isPremium) {
            supported = new List<UpgradeTypes>() {
                UpgradeTypes.PremiumOnceCooldownReset,
                UpgradeTypes.PremiumOnceQuickReset,
                UpgradeTypes.PremiumPermanentCombatBuff,
                UpgradeTypes.PremiumPermanentRandomItem,
                UpgradeTypes.PremiumPermanentOfflineLimit,
                UpgradeTypes.PremiumPermanentCatchHints
            };
        } else {
            supported = new List<UpgradeTypes>() {
                UpgradeTypes.CrystalShopArcherCriticalBonus,
                UpgradeTypes.CrystalShopIncreaseDamage,
                UpgradeTypes.CrystalShopIncreaseHealth,
                UpgradeTypes.CrystalShopStartAtLaterLevel,
                UpgradeTypes.CrystalShopSpellDuration,
                UpgradeTypes.CrystalShopReduceUpgradeCost,
                UpgradeTypes.CrystalShopIncreaseCrystals
            };
        }
    }

    public override double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = GameCurrencies.Default) {
        if (IsSupportedType(type)) {
            switch(type) {
                case UpgradeTypes.PremiumOnceCooldownReset:
                case UpgradeTypes.PremiumOnceQuickReset:
                case UpgradeTypes.PremiumPermanentRandomItem:
                    // One-off purchases are priced at a fixed level 0, such as
                    // "PricePremiumOnceQuickReset(0)", whatever the current level is.
                    return Evaluator.Evaluate("Price" + type + "(0)");
                case UpgradeTypes.PremiumPermanentCombatBuff:
                case UpgradeTypes.PremiumPermanentOfflineLimit:
                    return Evaluator.Evaluate("Price" + type + "(" + level + ")");
                case UpgradeTypes.CrystalShopIncreaseDamage:
                case UpgradeTypes.CrystalShopIncreaseHealth:
                case UpgradeTypes.CrystalShopStartAtLaterLevel:
                case UpgradeTypes.CrystalShopIncreaseCrystals:
                    return GetBalancingUpgradePrice("Price" + type, level);
                case UpgradeTypes.PremiumPermanentCatchHints:
                case UpgradeTypes.CrystalShopArcherCriticalBonus:
                case UpgradeTypes.CrystalShopSpellDuration:
                case UpgradeTypes.CrystalShopReduceUpgradeCost:
                    // Capped types pass their shopMaximum value, so asking for the price of a
                    // level above the cap throws.
                    return GetBalancingUpgradePrice("Price" + type, level, (int) Evaluator.Evaluate("shopMaximum" + type));
                default:
                    return 0;
            }
        }

        throw UnsupportedUpgradeType(type);
    }

    public override double GetValue(UpgradeTypes type, int level = -1) {
        if (IsSupportedType(type)) {
            if (level == -1) {
                level = GetLevel(type);
            }

            switch(type) {
                case UpgradeTypes.PremiumOnceCooldownReset: {
                    return 0;
                }
                case UpgradeTypes.PremiumOnceQuickReset: {
                    double result = 0;
                    // Sums a random fragment amount for each level from 1 to level - 1. The result
                    // therefore differs between calls, and it is 0 at level 1 or below.
                    for (int i = 1; i < level; i++ ) {
                        result += GetOnceQuickResetFragments(i);
                    }
                    return result;
                }
                case UpgradeTypes.PremiumPermanentCombatBuff: {
                    return GetBalancingUpgradeValue("Value" + type, level);
                }
                case UpgradeTypes.PremiumPermanentRandomItem:
                case UpgradeTypes.PremiumPermanentCatchHints: {
                    return 0;
                }
                case UpgradeTypes.PremiumPermanentOfflineLimit: {
                    return GetBalancingUpgradeValue("Value" + type, level);
                }
                case UpgradeTypes.CrystalShopIncreaseDamage:
                case UpgradeTypes.CrystalShopIncreaseHealth:
                case UpgradeTypes.CrystalShopStartAtLaterLevel: 
                case UpgradeTypes.CrystalShopIncreaseCrystals: {
                    return GetBalancingUpgradeValue("Value" + type, level);
                }
                case UpgradeTypes.CrystalShopArcherCriticalBonus:
                case UpgradeTypes.CrystalShopSpellDuration:
                case UpgradeTypes.CrystalShopReduceUpgradeCost: {
                    // Above the cap the value is taken at maxLevel instead of throwing.
                    return GetBalancingUpgradeValue("Value" + type, level, (int) Evaluator.Evaluate("shopMaximum" + type));
                }
                default: {
                    return 0;
                }
            }
        }
        
        throw UnsupportedUpgradeType(type);
    }

    public override void SetLevel(UpgradeTypes type, int level) {
        // A level equal to the cap is allowed; only a level above it throws. With a cap of 5,
        // level 5 is stored and level 6 throws.
        if (!ReachedMaxLevel(type, level)) {
            base.SetLevel(type, level);
        }
        else {
            throw new System.Exception("Given level is too high! (" + level + " >= " + GetMaxLevel(type) + ")");
        }
    }
    
    public override bool ReachedMaxLevel(UpgradeTypes type, int level) {
        int maxLevel = GetMaxLevel(type);
        // A maximum of -1 is treated as no cap.
        return maxLevel != -1 && maxLevel < level;
    }

    public override int GetMaxLevel(UpgradeTypes type) {
        switch (type) {
            case UpgradeTypes.PremiumPermanentCatchHints:
            case UpgradeTypes.CrystalShopArcherCriticalBonus:
            case UpgradeTypes.CrystalShopSpellDuration:
            case UpgradeTypes.CrystalShopReduceUpgradeCost:
                // The formula result is truncated to an int cap.
                return (int) Evaluator.Evaluate("shopMaximum" + type);
            default:
                return base.GetMaxLevel(type);
        }
    }
    
    private static double GetOnceQuickResetFragments(int level) {
        // The bounds are rounded before the float Range, which includes both ends, and the draw is
        // then rounded up. At level 100 the bounds are 3 and 7, giving 3 to 7. Up to level 7 both
        // bounds round to 0, so the result is 0.
        return System.Math.Ceiling(Random.Range(Mathf.Round(0.03f * level), Mathf.Round(0.07f * level)));
    }

    private static double GetBalancingUpgradePrice(string function, int level, int maxLevel = -1) {
        // Levels above the cap throw here instead of being clamped, unlike in
        // GetBalancingUpgradeValue.
        if(maxLevel != -1 && level > maxLevel) {
            throw new System.Exception("Upgrade is at maximum level!");
        }

        return Evaluator.Evaluate(function + "(" + level + ")");
    }

    private static double GetBalancingUpgradeValue(string function, int level, int maxLevel = -1) {
        if (maxLevel != -1 && level > maxLevel) {
            // The value is clamped to the cap for levels above it.
            level = maxLevel;
        }

        return Evaluator.Evaluate(function + "(" + level + ")");
    }
}
