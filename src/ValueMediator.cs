using System;
using CraftClicker.Bonus;

// Note: Intentionally small non-abbreviated named variables and functions to enhance readability for newcomers,
// as this acts as translation-layer for us less math-skilled devs.

/// <summary>
/// For any given items, provides functions and values for getting specific information out of them.
/// The values returned and functions will always summerize all items and consider only what is actually used
/// through their special identifiers and opertions, because that is the point of these bonus values after all.
/// </summary>
public class ValueMediator
{

    /// <summary>
    /// Gets the BonusCalculator this instance handles. As it is a reference type bonus
    /// changes on the calculator are moved to every place the calculator is referenced as well.
    /// </summary>
    public CraftClicker.Bonus.BonusCalculator Boni { get; private set; }



    /// <summary>
    /// Creates a new isntance for mediating values of a BonusCalculator.
    /// </summary>
    /// <param name="bc"></param>
    public ValueMediator(BonusCalculator bc)
    {
        Boni = bc;
    }



    /// <summary>
    /// Gets the value of the static skill bonus.
    /// </summary>
    /// <returns></returns>
    public int GetSkill()
    {
        // The bonus is truncated toward zero; 2.9 becomes 2.
        return (int)Boni.GetSkillBonus();
    }



    /// <summary>
    /// Gets the skill bonus for the specific identifier.
    /// The skill bonus will always be calculated like a dot-product of $$area, identifier$$.
    /// </summary>
    /// <param name="area">Either "combat" or "production".</param>
    /// <param name="identifier">Like "soldiers" or "wounds".</param>
    /// <returns>The dot-product.</returns>
    public double GetSkill(string area, string identifier)
    {
        return Boni.GetSkillBonus(area, identifier);
    }
    #region CRYSTALS
    /// <summary>
    /// Gets an "auto-crystalner" value for crystals earned on each level depending on the current bonuses.
    /// </summary>
    /// <returns></returns>
    public double GetBonusCrystals()
    {
        // Both the item factor and the crystal shop level scale the crystals; either being 0 gives
        // 0.
        return (Boni.GetFactor("bonusCrystals")
            * SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop)
            .BuildingData.GetValue(Data.UpgradeTypes.CrystalShopIncreaseCrystals));
    }
    #endregion

    // Because of how prices raise it is better when you try to keep the gap between producedByBuilding and
    // @required small. Ie so that @required will always be smaller anyway. Because inflation can raise the
    // price higher than the resources produced. In particular it does so exponentially because price scaling formula.
    /// <summary>
    /// Gets the upgrade price for a certain upgrade based on the remaning reductions and factors.
    /// </summary>
    /// <param name="d">The data for which to calculate, ie combat data or hireling data.</param>
    /// <param name="upgrade">The UpgradeType to calculate the price for.</param>
    /// <param name="level">The current level.</param>
    /// <param name="producedByBuilding">The resource that is produced by the building, that is associated with the faction, for this data.</param>
    /// <returns>The upgrade price.</returns>
    public double GetUpgradePrice(Data d, Data.UpgradeTypes upgrade, int level, GameCurrencies producedByBuilding = GameCurrencies.Default)
    {
        // The price currency follows from the upgrade type, not from the producedByBuilding
        // argument.
        GameCurrencies currencyForPrice = Data.GetAssociatedCurrency(upgrade);
        // Factor and reduction multiply; with a factor of 0.9 and a reduction of 0.8 the price
        // multiplier passed on is 0.72.
        double priceFactor = (GetPriceFactor(currencyForPrice) * GetPriceReduction(currencyForPrice));
        return d.GetUpgradePrice(upgrade, level, priceFactor, producedByBuilding);
    }
    /// <summary>
    /// Gets the reduction of price for a certain currency.
    /// </summary>
    /// <param name="currency">The currency to reduce the price for.</param>
    /// <returns></returns>
    public double GetPriceReduction(GameCurrencies currency)
    {
        return (Boni.GetReduction("reducePrice", currency.ToString()));
    }


    // Because of how prices raise it is better when you try to keep the gap between producedByBuilding and
    // @required small. Ie so that @required will always be smaller anyway. Because inflation can raise the
    // price higher than the resources produced. In particular it does so exponentially because price scaling formula.
    /// <summary>
    /// Gets the price factor for a certain currency: This value will be 1 if @required isn't an elemental crystal.
    /// </summary>
    /// <param name="required"></param>
    /// <returns></returns>
    public double GetPriceFactor(GameCurrencies required)
    {

        // Only currencies for which UsePriceFactor is true get the crystal shop reduction; all
        // others use a neutral 1.
        return (GameResources.UsePriceFactor(required) ? (
            SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop)
            .BuildingData.GetValue(Data.UpgradeTypes.CrystalShopReduceUpgradeCost)) : 1);
    }
    /// <summary>
    /// Calculates the amount of crystals gotten when performing a premium reset based on the current bonuses.
    /// </summary>
    /// <param name="premiumShop"></param>
    /// <returns></returns>
    public double GetPremiumQuickReset(Data premiumShop)
    {
        // Crystal bonus from items and the shop plus the fixed quick-reset amount of the premium
        // shop.
        return (GetBonusCrystals() + premiumShop.GetValue(Data.UpgradeTypes.PremiumOnceQuickReset));
    }
    /// <summary>
    /// Gets the crystal level to quick-restart at after a normal prestige reset.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetCrystalLevelAfterReset(Data data, int level)
    {
        return data.GetValue(Data.UpgradeTypes.CrystalShopStartAtLaterLevel, level);
    }


    #region PRODUCTION
    /// <summary>
    /// Gets the production value for a certain upgrade depending on the active bonusItems.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="upgrade"></param>
    /// <param name="producedCurrency"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetProductionValue(Data d, Data.UpgradeTypes upgrade, GameCurrencies producedCurrency, int level = -1)
    {
        // Upgrades without a matching case keep a neutral factor of 1 and return the plain data
        // value.
        double f = 1;
        switch (upgrade)
        {
            case Data.UpgradeTypes.ClickerPPS:
                f = Boni.GetFactor("prodPointsBonus", "PS", producedCurrency.ToString());
                break;
            case Data.UpgradeTypes.ClickerPPC:
                f = Boni.GetFactor("prodPointsBonus", "PC", producedCurrency.ToString());
                break;
            case Data.UpgradeTypes.ClickerPPF:
                // The bar-points value uses a reduction, not a factor, so more items lower it
                // instead of raising it.
                f = Boni.GetReduction("prodBarPointsReduction", producedCurrency.ToString());
                break;
            case Data.UpgradeTypes.ClickerReward:
                f = Boni.GetFactor("prodRewardBonus", producedCurrency.ToString());
                break;
            default: break;
        }
        return d.GetValue(upgrade, level) * f;
 
    }

    #endregion
    #region COMBAT VALUES
    /// <summary>
    /// Gets the archer damage depending on the active items.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="upgrade">PS for constant DPS and PC for DPC.</param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetArcherDamage(Data d, Data.UpgradeTypes upgrade, int level)
    {
        double f = 1;
        // Base value is read before the factor so that other upgrade types still return their
        // unscaled value.
        double baseValue = d.GetValue(upgrade, level);
        switch (upgrade)
        {
            case Data.UpgradeTypes.ArcherDPS:
                f = Boni.GetFactorForDamageTypes("damageBonus", "PS");
                break;
            case Data.UpgradeTypes.ArcherDPC:
                f = Boni.GetFactorForDamageTypes("damageBonus", "PC");
                break;
            default:
                break;
        }
        return baseValue * f;
    }
    /// <summary>
    /// Gets the archer critical multiplicator value based on the crystalshop data and the bonus items.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetArcherCriticalBonus(Data d, int level)
    {
        return (d.GetValue(Data.UpgradeTypes.CrystalShopArcherCriticalBonus, level) * Boni.GetFactor("critBonus"));
    }
    /// <summary>
    /// Gets the archer critical chance for a given damage type and mode.
    /// </summary>
    /// <param name="mode">PC or PS.</param>
    /// <param name="type">The combat damage type (Normal, ...): This must not be Area for archers.</param>
    /// <returns></returns>
    public double GetArcherCriticalChance(string mode, DamageTypes type)
    {
        return Boni.GetProbability("critChance", mode, type.ToString());
    }

    /// <summary>
    /// Gets the castle/mob wall health based on active items.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetWallHealth(Data d, int level = -1)
    {
        return d.GetValue(Data.UpgradeTypes.WallHealth, level) * Boni.GetFactor("healthBonus");
    }

    /// <summary>
    /// Gets the castle/mob wall reistance value based on active items.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public double GetWallResistance(Data d, int level = -1)
    {
        return d.GetValue(Data.UpgradeTypes.WallResistance, level) * Boni.GetFactorForDamageTypes("resistanceBonus");
    }
    /// <summary>
    /// A arbitrary value for the shield maximum that depends on active items. It is added flat onto the calculation.
    /// </summary>
    /// <returns></returns>
    public double GetShieldMax()
    {
        return Boni.GetValue("shieldMax");
    }

    /// <summary>
    /// The amount of damage that is absorbed before ApplyBonus is called in player/monster DamageControl.
    /// </summary>
    /// <returns></returns>
    public double GetShieldAbsorption()
    {
        // The absorption from items is capped by LimitedSum against 0.10000000149011612.
        return (Boni.LimitedSum(0.10000000149011612, Boni.GetValue("shieldAbsorption")));
    }
    #endregion

    #region SPELLS
    /// <summary>
    /// Calculates the value of a given upgrade at a given level plus and bonus items that influence it directly.
    /// Only exception is the mana regeneration that is directly handled by the SMageManager.
    /// </summary>
    /// <param name="d">The mage data the upgrade is from.</param>
    /// <param name="spellUpgrade">The upgrade to make the calculation for. There must not be a bunch of CrystalShopSpell-Upgrades.</param>
    /// <param name="level">The level of the given upgrade to calculate the value for.</param>
    /// <returns>The value.</returns>
    public double GetSpellValue(Data d, Data.UpgradeTypes spellUpgrade, int level = -1)
    {
        // Only mana regeneration and and cooldown are handled in the SMageManager.
        // All other stuff is souly based on the data and the crystal shop here.
        return d.GetValue(spellUpgrade, level);
    }

    /// <summary>
    /// Calculates the spell duration based on the CrystalShopSpellDuration value and influences by the bonus items.
    /// The ValueMediator will fall back the value from the crystalshop data Spell duration reached on prestige.
    /// </summary>
    /// <param name="crystalShop">The crystal shop.</param>
    /// <param name="spellUpgrade">The upgrade to calculate the value for: There must not be a bunch of CrystalShopSpell-Upgrades as parameter.</param>
    /// <param name="level">The level to calculate it for and to fall back on the static value when the base duration isn't influenced by some mage data.</param>
    /// <returns>The spell duration. It is ensured to be -1 when crystalShop is null.</returns>
    public double GetSpellDuration(Data crystalShop, Data.UpgradeTypes spellUpgrade, int level)
    {
        // A missing crystal shop yields -1 instead of throwing, so callers must treat negative
        // durations as not available.
        if (crystalShop == null)
        {
            return -1;
        }
        // The crystal shop duration itself is returned as a fixed value without the item duration
        // factor.
        if (spellUpgrade == Data.UpgradeTypes.CrystalShopSpellDuration)
        {
            return crystalShop.GetValue(Data.UpgradeTypes.CrystalShopSpellDuration, level);
        }
        // Other spell upgrades use the spell's base duration scaled by the item duration factor;
        // level is not used on this path.
        double duration = DataMage.GetDuration(DataMage.GetAssociatedSpell(spellUpgrade));
        double factor = Boni.GetFactor("spellDurationBonus");
        return duration * factor;
    }

    /// <summary>
    /// Calculates the cooldown for a given spell with the influences of bonus items.
    /// </summary>
    /// <param name="mageAcademy">The mage academy.</param>
    /// <param name="spellUpgrade">The upgrade to calculate the value for: There must not be a bunch of CrystalShopSpell-Upgrades as parameter.</param>
    /// <param name="level">The level to calculate it for.</param>
    /// <returns>The cooldown in seconds.</returns>
    public double GetSpellCooldown(Data mageAcademy, Data.UpgradeTypes spellUpgrade, int level)
    {
        // A missing mage academy yields -1, matching GetSpellDuration.
        if (mageAcademy == null)
        {
            return -1;
        }

        double cooldown = DataMage.GetCooldown(DataMage.GetAssociatedSpell(spellUpgrade), level);
        double reduction = Boni.GetReduction("spellCooldownReduction");
        // The reduction multiplies the cooldown; a 10 s cooldown with a reduction of 0.75 becomes
        // 7.5 s.
        return cooldown * reduction;
    }

    /// <summary>
    /// Gets chance for a cooldown to be halved when clicking on a spell to use it; slider 0-1 equals 0%-100%.
    /// </summary>
    /// <returns>The chance to halve the spell cooldown.</returns>
    public double GetSpellCooldownHalveChance()
    {
        return Boni.GetProbability("chanceHalveSpellCooldown");
    }

    /// <summary>
    /// Gets the amount of regeneration each click provides.
    /// </summary>
    /// <returns>The spell regeneration based on the bonus item "regenerateSpellSecondsPC" times 100.</returns>
    public double GetSpellRegenerationPerClick()
    {
        // The item value is scaled by 100 here; callers receive the scaled number.
        return Boni.GetValue("regenerateSpellSecondsPC") * 100d;
    }
    #endregion

    #region MONSTER/PLAYER
    /// <summary>
    /// Gets the damage reduction for a specfied damage type and mode.
    /// </summary>
    /// <param name="mode">PS or PC.</param>
    /// <param name="type">The damage type.</param>
    /// <returns>The value of the reduction as inverse direction (ie 100% is 0; 0% is 1).</returns>
    public double GetDamageReduction(string mode, DamageTypes type)
    {
        return Boni.GetReduction("reduceDamage", mode, type.ToString());
    }

    /// <summary>
    /// Gets the reflection chance for a specfied damage mode.
    /// </summary>
    /// <param name="mode">PS or PC.</param>
    /// <returns>The chance for 0-1 counting 0% and 100%.</returns>
    public double GetReflectionChance(string mode)
    {
        return Boni.GetPropabilityForDamageTypes("reflectChance", mode);
    }

    /// <summary>
    /// Gets the premium combat buff.
    /// </summary>
    /// <param name="premiumShop">The premium shop.</param>
    /// <param name="level">The level held in the upgrade.</param>
    /// <returns>The value based on the premium shop, in fact 1.1 until 2.8 .</returns>
    public double GetPremiumCombatBuff(Data premiumShop, int level)
    {
        // The shop value is added onto 1 so the result can be used directly as a multiplier.
        return 1 + premiumShop.GetValue(Data.UpgradeTypes.PremiumPermanentCombatBuff, level);
    }

    /// <summary>
    /// Gets the crystal shop damage value.
    /// </summary>
    /// <param name="crystalShop">The crystal shop.</param>
    /// <param name="level">The level held in the upgrade.</param>
    /// <returns>The value based on the crystal shop; 0.05% (at least) per upgrade point.</returns>
    public double GetCrystalExtraDamage(Data crystalShop, int level)
    {
        return crystalShop.GetValue(Data.UpgradeTypes.CrystalShopIncreaseDamage, level);
    }

    /// <summary>
    /// Gets the crystal shop health value.
    /// </summary>
    /// <param name="crystalShop">The crystal shop.</param>
    /// <param name="level">The level held in the upgrade.</param>
    /// <returns>The value based on the crystal shop; 0.05% (at least) per upgrade point.</returns>
    public double GetCrystalExtraHealth(Data crystalShop, int level)
    {
        return crystalShop.GetValue(Data.UpgradeTypes.CrystalShopIncreaseHealth, level);
    }


    /// <summary>
    /// Gets deathblow chance, which avoids dying.
    /// </summary>
    /// <returns></returns>
    public double GetDeathblowChance()
    {
        return Boni.GetProbability("deathblow");
    }

    /// <summary>
    /// Gets one-hit-kill chance for a specified mode and type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetOneHitKillChance(string type, string mode)
    {
        // Only "Shield" and "Health" are accepted; the type is part of the bonus key, so any other
        // text throws rather than reading an unknown key.
        if (type != "Shield" && type != "Health")
        {
            throw new BonusCalculatorException("Invalid Type! " + type);
        }
        // The key is built as "OHK" + type + "Chance", for example "OHKShieldChance".
        return (Boni.GetProbability("OHK" + type + "Chance", mode));
    }

    /// <summary>
    /// Gets pain bonus chance for a specified bonus.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetPain(string type, string mode)
    {
        if (type != "Shield" && type != "Health")
        {
            throw new BonusCalculatorException("Invalid Type! " + type);
        }
        return (Boni.GetProbability("pain" + type + "Chance", mode));
    }

    /// <summary>
    /// Gets steal bonus chance for a specified bonus type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <returns></returns>
    public double GetStealChance(string type)
    {
        if (type != "Shield" && type != "Health")
        {
            throw new BonusCalculatorException("Invalid Type! " + type);
        }
        return (Boni.GetProbability("theftHeal" + type + "Chance"));
    }


    /// <summary>
    /// Gets full-heal chance for a specified mode and type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetFullHealChance(string type, string mode)
    {
        if (type != "Shield" && type != "Health")
        {
            throw new BonusCalculatorException("Invalid Type! " + type);
        }
        return (Boni.GetProbability("fullHeal" + type + "Chance", mode));
    }

    /// <summary>
    /// Gets restore factor for resurrection for a specified mode and type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetRestoreFactor(string type, string mode)
    {
        if (type != "Shield" && type != "Health")
        {
            throw new BonusCalculatorException("Invalid Type! " + type);
        }
        // The key is "restore" + type; the value is read as a probability even though it is used
        // as a restore factor.
        return (Boni.GetProbability("restore" + type, mode));
    }



    /// <summary>
    /// Gets the wound bonus damage factor for a specific combat damage type and mode.
    /// The factor is ready to use: It is at least 1.
    /// </summary>
    /// <param name="mode">PS or PC.</param>
    /// <param name="type">The combat damage type.</param>
    /// <returns>The factor.</returns>
    public double GetWoundsDamageBonus(string mode, DamageTypes type)
    {
        return Boni.GetFactor("bonusWoundsDamage", mode, type.ToString());
    }

    /// <summary>
    /// Gets the wound bonus damage factor for a specific combat damage type and mode.
    /// The factor is ready to use: It is at least 1.
    /// </summary>
    /// <param name="type">The combat damage type.</param>
    /// <returns>The factor.</returns>
    public double GetWoundsResistanceBonus(DamageTypes type)
    {
        return Boni.GetFactor("bonusWoundsResistance", type.ToString());
    }


    /// <summary>
    /// Gets leech chance for a specified mode and type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetLeech(string type, string mode)
    {
        // Unlike the methods above, type is not checked here, so any text builds a key.
        return Boni.GetProbability("leech" + type, mode);
    }

    /// <summary>
    /// Gets leech bonus damage factor for a specified mode and type.
    /// </summary>
    /// <param name="type">Shield or Health.</param>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetLeechDamage(string type, string mode)
    {
        // One is subtracted so that a neutral factor of 1 turns into an extra damage share of 0.
        return Boni.GetFactorForDamageTypes("leech" + type, mode) - 1;
    }

    /// <summary>
    /// Gets stun duration [in seconds].
    /// </summary>
    /// <returns></returns>
    public double GetStunDuration()
    {
        return Boni.GetValue("stunDuration");
    }

    /// <summary>
    /// Gets stun chance for a specified mode.
    /// </summary>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetStunChance(string mode)
    {
        return Boni.GetProbability("stunChance", mode);
    }

    /// <summary>
    /// Gets slow chance for a specified mode.
    /// </summary>
    /// <param name="mode">PS or PC.</param>
    /// <returns></returns>
    public double GetSlowChance(string mode)
    {
        return Boni.GetProbability("slowChance", mode);
    }

    /// <summary>
    /// Gets the slow duration in seconds.
    /// </summary>
    /// <returns></returns>
    public double GetSlowDuration()
    {
        return Boni.GetValue("slowDuration");
    }

    /// <summary>
    /// Gets the slow factor all combat gets slowed by (for that damage time).
    /// </summary>
    /// <returns></returns>
    public double GetSlowFactor()
    {
        return Boni.GetValue("slowFactor");
    }
    #endregion

    #region ITEM-GENERATION
    /// <summary>
    /// Gets the item xp battle bonus factor for a specific bosstype.
    /// </summary>
    /// <param name="bossType">The boss type.</param>
    /// <returns>The factor; all affecting bonus multiplied.</returns>
    public double GetItemXPBattleBonus(MonsterTypes bossType)
    {
        return Boni.GetFactor("itemXpBonusBattle", bossType.ToString());
    }

    /// <summary>
    /// Gets the item xp fusion bonus factor for a specific item type.
    /// </summary>
    /// <param name="itemType">Type of the item.</param>
    /// <returns>The factor; all affecting bonus multiplied.</returns>
    public double GetItemXPFusionBonus(MonsterTypes itemType)
    {
        return Boni.GetFactor("itemXpBonusFusion", itemType.ToString());
    }

    /// <summary>
    /// Gets the item Modifier Rank. [Increase] chance for a specific item type.
    /// </summary>
    /// <param name="itemType">Type of the item.</param>
    /// <returns>The chance.</returns>
    public double GetItemModifierRankIncreaseChance(MonsterTypes itemType)
    {
        return Boni.GetProbability("itemModRankBonusChance", itemType.ToString());
    }

    /// <summary>
    /// Gets the item Modifier Rank. [Preference for higher ranks] chance for a specific item type.
    /// </summary>
    /// <param name="itemType">Type of the item.</param>
    /// <returns>The preference chance.</returns>
    public double GetItemModifierRankPreference(MonsterTypes itemType)
    {
        return Boni.GetProbability("itemModRankPreference", itemType.ToString());
    }

    /// <summary>
    /// Gets the item rank bonus chance for a specific item type.
    /// </summary>
    /// <param name="itemType">Type of the item.</param>
    /// <returns>The chance.</returns>
    public double GetItemRankBonusChance(MonsterTypes itemType)
    {
        return Boni.GetProbability("itemRankBonusChance", itemType.ToString());
    }
    #endregion

    #region KNIGHT TABLE MODULE
    /// <summary>
    /// Gets the trap catch rate changed by trap power items.
    /// </summary>
    /// <param name="baseRate">The base rate from 0 to 100.</param>
    /// <param name="type">The monster type.</param>
    /// <returns>The changed rate from 0 to 100.</returns>
    public int GetTrapCatchRate(int baseRate, MonsterTypes type)
    {
        // The base rate and the result are both on a 0 to 100 scale.
        return Boni.GetTrapCatchRate(baseRate, type.ToString());
    }
    #endregion
}
