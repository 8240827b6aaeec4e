using System;
using System.Collections.Generic;
using UpgradeTypes = Data.UpgradeTypes;

/// <summary>
/// Calculates all player values using the static data information.
/// </summary>
public static class Values
{
    // Cache to buffer hashmap lookups.
    private static readonly List<UpgradeTypes> productionUpgrades = new List<UpgradeTypes>() { UpgradeTypes.ClickerPPC, UpgradeTypes.ClickerPPF, UpgradeTypes.ClickerPPS, UpgradeTypes.ClickerReward };

    // Cache to buffer hashmap lookups.
    private static readonly Dictionary<string, Data> upgradeDataAssociation = new Dictionary<string, Data>();

    /// <summary>
    /// Returns the level of the upgrade type of the (static) data file
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="upgrade"></param>
    /// <returns></returns>
    public static int Level(ValueMediator mediator, UpgradeTypes upgrade, GameCurrencies producedCurrency = GameCurrencies.Any)
    {
        // The data object is cached per currency and upgrade, so repeated calls skip the building
        // lookup after the first one.
        var d = GetData(upgrade, producedCurrency);

        return Level(mediator, d, upgrade, producedCurrency);
    }

    /// <summary>
    /// Convenience method that calculates the level of the button or upgrade. Normally you should use Values.Level(ValueMediator, UpargeTypes) instead.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgradeType"></param>
    /// <returns></returns>
    public static int Level(ValueMediator mediator, Data d, UpgradeTypes upgradeType, GameCurrencies producedCurrency = GameCurrencies.Any)
    {
        // The stored level comes from the building's own data, while the skill bonus comes from
        // the mediator. The returned level is their sum, so a level 5 upgrade with a skill of 2
        // counts as level 7.
        var local = d.GetLevel(upgradeType);
        var global = Values.Skill(mediator, upgradeType, producedCurrency);

        return local + global;
    }

    /// <summary>
    /// Calculates the value of the current skill.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="upgradeType"></param>
    /// <returns></returns>
    public static int Skill(ValueMediator mediator, UpgradeTypes upgradeType, GameCurrencies producedCurrency = GameCurrencies.Any)
    {
        // Archer, wall and clicker skills all return 0 until their building has been bought. The
        // check goes by whether the enum name contains that word, so renaming an upgrade type
        // changes which gate applies.
        string category;
        string area;

        // Only enable skills for the archer if the academy has been bought.
        if (upgradeType.ToString().Contains("Archer") && !SBuildingsContainer.Instance.GetBuilding(BuildingTypes.ArchersAcademy).Unlock.HasBeenBought)
        {
            return 0;
        }

        // Only enable skills for the wall if the wall has been bought.
        if (upgradeType.ToString().Contains("Wall") && !SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Wall).Unlock.HasBeenBought)
        {
            return 0;
        }

        // Only enable skills for the clicker if the building has been bought.
        if (upgradeType.ToString().Contains("Clicker") && !SBuildingsContainer.Instance.GetBuildingProducingCurrency(producedCurrency).Unlock.HasBeenBought)
        {
            return 0;
        }

        // Only the four clicker upgrades in productionUpgrades fall in "Prod". Every other upgrade
        // type is treated as "Combat".
        category = GetSkillCategory(upgradeType);

        if (category == "Combat")
        {
            // Combat upgrades that GetSkillCombatArea does not list get an empty area string.
            area = GetSkillCombatArea(upgradeType);
            return (int)mediator.GetSkill(category, area);
        }
        else
        {
            // Production skills are stored per currency, so the currency name is the area. With
            // the default of Any, the area becomes "Any".
            area = "" + producedCurrency;
            return (int)mediator.GetSkill(category, area);
        }
    }

    #region Private methods
    private static string GetSkillCategory(Data.UpgradeTypes upgrade)
    {
        // The list is small, so Contains is a linear scan over four entries.
        return productionUpgrades.Contains(upgrade) ? "Prod" : "Combat";
    }

    private static string GetSkillCombatArea(Data.UpgradeTypes upgrade)
    {
        switch (upgrade)
        {
            case UpgradeTypes.SpellMeteor:
            case UpgradeTypes.SpellRocket:
            case UpgradeTypes.SpellFlash:
            case UpgradeTypes.SpellDarkRitual:
                return "Spells";

            case UpgradeTypes.ArcherDPC:
            case UpgradeTypes.ArcherDPS:
            case UpgradeTypes.ArcherBonusFire:
            case UpgradeTypes.ArcherBonusIce:
            case UpgradeTypes.ArcherBonusPoison:
            case UpgradeTypes.ArcherBonusThunder:
            case UpgradeTypes.CrystalShopArcherCriticalBonus:
                return "Offense";

            case UpgradeTypes.WallHealth:
            case UpgradeTypes.WallResistance:
                return "Defense";

            default:
                return string.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Returns the (production) value of an upgrade on the static data file.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgrade"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static double Upgrade(ValueMediator mediator, UpgradeTypes upgrade, GameCurrencies producedCurrency = GameCurrencies.Any)
    {
        var d = GetData(upgrade, producedCurrency);

        return Upgrade(mediator, d, upgrade, producedCurrency);
    }

    public static double Upgrade(ValueMediator mediator, Data d, UpgradeTypes upgradeType)
    {
        // Passing -1 as the level means "use the level stored in the data". The Default currency
        // only matters for the clicker cases.
        return Values.Upgrade(mediator, d, upgradeType, -1, GameCurrencies.Default);
    }

    public static double Upgrade(ValueMediator mediator, Data d, UpgradeTypes upgradeType, GameCurrencies currency)
    {
        return Values.Upgrade(mediator, d, upgradeType, -1, currency);
    }

    public static double Upgrade(ValueMediator mediator, Data d, UpgradeTypes upgradeType, int level)
    {
        return Upgrade(mediator, d, upgradeType, level, GameCurrencies.Default /*only gets used by clicker values*/);
    }

    /// <summary>
    /// Convenience method that calculates the production values of the upgrade (so its strength). Normally you should use Values.Upgrade(ValueMediator, UpgradeTypes) instead
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgradeType"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static double Upgrade(ValueMediator mediator, Data data, UpgradeTypes upgradeType, int level, GameCurrencies producedCurrency)
    {
        // A level of -1 is a sentinel that tells the method to read the current level from the
        // data.
        if (level == -1)
        {
            level = data.GetLevel(upgradeType);
        }

        // The skill bonus is added to the level in most cases below. The crystal shop and premium
        // cases use the raw level instead.
        var skill = Values.Skill(mediator, upgradeType, producedCurrency);

        switch (upgradeType)
        {
            case UpgradeTypes.SpellMeteor:
            case UpgradeTypes.SpellRocket:
            case UpgradeTypes.SpellFlash:
            case UpgradeTypes.SpellDarkRitual:
                return mediator.GetSpellCooldown(data, upgradeType, level + skill);

            case UpgradeTypes.ArcherDPC:
            case UpgradeTypes.ArcherDPS:
            case UpgradeTypes.WallHealth:

                /* Buy data file of premium shop building to get global combat skill bonus */
                var premiumData = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop).BuildingData;
                // The combat multiplier comes from the premium shop's permanent buff at its own
                // level plus skill. It scales archer damage and wall health.
                double combatMultiplier = mediator.GetPremiumCombatBuff(premiumData, Values.Level(mediator, premiumData, UpgradeTypes.PremiumPermanentCombatBuff, GameCurrencies.Default));

                if (upgradeType == UpgradeTypes.WallHealth)
                {
                    // Wall health is multiplied by the premium combat buff and by the crystal shop
                    // health factor. That factor is computed through a second, recursive Upgrade
                    // call.
                    return mediator.GetWallHealth(data, level + skill) * combatMultiplier * Values.Upgrade(mediator, UpgradeTypes.CrystalShopIncreaseHealth, GameCurrencies.Default);
                }
                else
                {
                    return mediator.GetArcherDamage(data, upgradeType, level + skill) * combatMultiplier * Values.Upgrade(mediator, UpgradeTypes.CrystalShopIncreaseDamage, GameCurrencies.Default);
                }


            case UpgradeTypes.CrystalShopArcherCriticalBonus:
                return mediator.GetArcherCriticalBonus(data, level + skill);

            case UpgradeTypes.ArcherBonusFire:
            case UpgradeTypes.ArcherBonusIce:
            case UpgradeTypes.ArcherBonusPoison:
            case UpgradeTypes.ArcherBonusThunder:
                return data.GetValue(upgradeType, level + skill);

            case UpgradeTypes.WallResistance:
                // At level 0 the resistance is 0. Otherwise the mediator's value has 1 subtracted
                // from it, which turns a multiplier into a bonus fraction.
                return level == 0 ? 0 : mediator.GetWallResistance(data, level + skill) - 1f;
            case UpgradeTypes.PremiumOnceCooldownReset:
            case UpgradeTypes.PremiumOnceQuickReset:
            case UpgradeTypes.PremiumPermanentRandomItem:
            case UpgradeTypes.PremiumPermanentCatchHints:
                // These one-off and permanent premium items ignore the level and read the value
                // with -1.
                return data.GetValue(upgradeType, -1);

            case UpgradeTypes.PremiumPermanentOfflineLimit:
                return data.GetValue(upgradeType, level);

            case UpgradeTypes.PremiumPermanentCombatBuff:
                return mediator.GetPremiumCombatBuff(data, level);

            case UpgradeTypes.CrystalShopSpellDuration:
                return mediator.GetSpellDuration(data, upgradeType, level);

            case UpgradeTypes.CrystalShopIncreaseCrystals:
                return data.GetValue(upgradeType, level);

            case UpgradeTypes.CrystalShopStartAtLaterLevel:
            case UpgradeTypes.CrystalShopReduceUpgradeCost:
                return data.GetValue(upgradeType, level);

            case UpgradeTypes.CrystalShopIncreaseDamage:
                return mediator.GetCrystalExtraDamage(data, level);

            case UpgradeTypes.CrystalShopIncreaseHealth:
                return mediator.GetCrystalExtraHealth(data, level);

            case UpgradeTypes.ClickerPPC:
            case UpgradeTypes.ClickerPPS:
                // Only gold per click or per second gets the crystal absolute bonus. Other
                // currencies are multiplied by 1.
                return ValueMediators.Player.GetProductionValue(data, upgradeType, producedCurrency, level + skill) * (producedCurrency == GameCurrencies.Gold ? DataCrystal.Instance.AbsoluteBonus : 1);

            case UpgradeTypes.ClickerPPF:
            case UpgradeTypes.ClickerReward:
                return ValueMediators.Player.GetProductionValue(data, upgradeType, producedCurrency, level + skill);
        }
        // Upgrade types not handled above return -1.
        return -1;
    }

    /// <summary>
    /// Convenience method for price calculation for upgrades.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgrade"></param>
    /// <param name="levels"></param>
    /// <param name="currencyProducedByBuilding"></param>
    /// <returns></returns>
    public static double ResourcePrice(ValueMediator mediator, Data d, UpgradeTypes upgrade, int levels, GameCurrencies currencyProducedByBuilding = GameCurrencies.Any)
    {
        // This buys the given number of levels on top of the current stored level. The skill bonus
        // is not included.
        return Values.ResourcePrice(mediator, d, upgrade, d.GetLevel(upgrade), d.GetLevel(upgrade) + levels, currencyProducedByBuilding);
    }

    /// <summary>
    /// Calculates the resource price for a number of upgrades.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgrade"></param>
    /// <param name="levels"></param>
    /// <param name="currencyProducedByBuilding"></param>
    /// <returns></returns>
    public static double ResourcePrice(ValueMediator mediator, Data d, UpgradeTypes upgrade, int levelStart, int levelEnd, GameCurrencies currencyProducedByBuilding = GameCurrencies.Any)
    {
        double value = 0f;
        // Each step pays the price of the next level. For example, going from level 3 to level 5
        // sums the prices of levels 4 and 5. If levelEnd is not above levelStart, the result is 0.
        for (int i = levelStart; i < levelEnd; i++)
        {
            value += mediator.GetUpgradePrice(d, upgrade, i + 1, currencyProducedByBuilding);
        }
        return value;
    }

    /// <summary>
    /// Calculates the maximum number of upgrades for a given budget.
    /// </summary>
    /// <param name="mediator"></param>
    /// <param name="d"></param>
    /// <param name="upgradeType"></param>
    /// <param name="levelStart"></param>
    /// <param name="budget"></param>
    /// <param name="currencyProducedByBuilding"></param>
    /// <returns></returns>
    public static int MaximumUpgrades(ValueMediator mediator, Data d, UpgradeTypes upgradeType, int levelStart, double budget, GameCurrencies currencyProducedByBuilding = GameCurrencies.Any)
    {
        int level = 0;
        // The loop stops at the max level or when the budget runs out. The last price that
        // overdraws the budget is subtracted, but that level is not counted, so the budget ends up
        // below zero and the loop exits.
        while (budget > 0 && !d.ReachedMaxLevel(upgradeType, levelStart + level + 1))
        {
            budget -= mediator.GetUpgradePrice(d, upgradeType, levelStart + level + 1, currencyProducedByBuilding);
            if (budget >= 0 && !d.ReachedMaxLevel(upgradeType, levelStart + level + 1))
            {
                level++;
            }
        }
        return level;
    }

    public static int MaximumUpgrades(double price, double budget)
    {
        // A price of 0 makes the division infinite or NaN before the cast to int.
        return (int)Math.Floor(budget / price);
    }

    /// <summary>
    /// Calculates the duration of a certain skillType at a skillLevel.
    /// </summary>
    /// <param name="skillType"></param>
    /// <param name="skillLevel"></param>
    /// <returns></returns>
    public static float SpellDuration(UpgradeTypes spell, int level = -1)
    {
        var crystalData = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop).BuildingData;

        if (level == -1)
        {
            // A level of -1 means "use the player's current level for this spell, including its
            // skill bonus".
            level = Values.Level(ValueMediators.Player, spell, GameCurrencies.Default);
        }

        return (float)ValueMediators.Player.GetSpellDuration(crystalData, spell, level);
    }

    #region Private methods

    private static Data GetData(UpgradeTypes upgrade, GameCurrencies producedCurrency)
    {
        // With Any, the cache key is just the upgrade name. Otherwise the currency is prefixed, so
        // "Gold" plus ClickerPPC gives "GoldClickerPPC".
        var prefix = string.Empty;

        if (producedCurrency != GameCurrencies.Any)
        {
            prefix = "" + producedCurrency;
        }

        var key = prefix + upgrade;

        // The first lookup fixes which building's data is used for this key. Later changes to the
        // building container are not seen.
        if (!upgradeDataAssociation.ContainsKey(key))
        {
            var buildType = Building.GetBuildingTypeForUpgradeType(upgrade, producedCurrency);

            var d = SBuildingsContainer.Instance.GetBuilding(buildType).BuildingData;

            upgradeDataAssociation[key] = d;
        }
        return upgradeDataAssociation[key];
    }
    #endregion
}
