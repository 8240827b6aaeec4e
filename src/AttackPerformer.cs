using System;

/// <summary>
/// Resolves a single attack. State lives in static fields reset per call, so calls must not
/// overlap.
/// </summary>
public static class AttackPerformer
{

    private static readonly Entity.DamageChannel[] Channels = (Entity.DamageChannel[])Enum.GetValues(typeof(Entity.DamageChannel));
    private const string log = @"Calculated values = {
healShieldAttacker = {0}
healShieldDefender = {1}
healHealthAttacker = {2}
healHealthDefender = {3}
------------------------
damageShieldAttacker = {4}
damageShieldDefender = {5}
damageHealthAttacker = {6}
damageHealthAttacker = {7}
}";
    /// <summary>
    /// Does the defender reflect the attack?
    /// </summary>
    private static bool isReflected;

    /// <summary>
    /// Does the defender steal the attackers health points?
    /// </summary>
    private static bool defenderStealsHealth;

    /// <summary>
    /// Does the defender steal the attackers shield points?
    /// </summary>
    private static bool defenderStealsShield;

    /// <summary>
    /// Total damage
    /// </summary>
    private static double damage;

    /// <summary>
    /// Total amount of shield points for the attacker
    /// </summary>
    private static double healShieldAttacker;

    /// <summary>
    /// Total amount of shield points for the defender
    /// </summary>
    private static double healShieldDefender;

    /// <summary>
    /// Total amount of health points for the attacker
    /// </summary>
    private static double healHealthAttacker;

    /// <summary>
    /// Total amount of health points for the defender
    /// </summary>
    private static double healHealthDefender;


    /// <summary>
    /// Inflicted wounds on attacker
    /// </summary>
    private static double damageHealthAttacker;

    /// <summary>
    /// Inflicted wounds on attacker
    /// </summary>
    private static double damageShieldAttacker;

    /// <summary>
    /// Inflicted wounds on defender
    /// </summary>
    private static double damageShieldDefender;

    /// <summary>
    /// Inflicted wounds on defender
    /// </summary>
    private static double damageHealthDefender;

    /// <summary>
    /// Bonus applied on health upon DarkRitual
    /// </summary>
    private static double darkRitualHealthBonus;

    /// <summary>
    /// Bonus applied on damage upon DarkRitual
    /// </summary>
    private static double darkRitualDamageBonus;

    /// <summary>
    /// Damage multiplier if Rocket is active
    /// </summary>
    private static double rocketDamageMultiplier;

    public delegate void FightEvent(IFighter attacker, IFighter defender);

    /// <summary>
    /// Works on the Calculation values after copying the real values into them, and returns the
    /// Difference of each.
    /// </summary>
    public static AttackResult CalculateAttack(bool usePerSecond, IFighter attacker, IFighter defender, bool isCriticalHit = false)
    {
        ResetDamageAndHealing();

        // Determine that are the original values, before magic came into play ;)
        attacker.Health.ApplyRealValuesOnTemporaryValues();
        attacker.Shield.ApplyRealValuesOnTemporaryValues();
        defender.Health.ApplyRealValuesOnTemporaryValues();
        defender.Shield.ApplyRealValuesOnTemporaryValues();

        isReflected = defender.Reflected;
        // Enemies do nothing while Flash is active, and stunned attackers of either side do
        // nothing.
        if (attacker.Party == Parties.Enemy && SpellController.Instance.IsSpellActive(Spells.Flash) || attacker.Stunned)
        {
            return new AttackResult(0, 0, 0, 0);
        }

        // One-hit kill ends the attack early: a reflected kill zeroes the attacker's health,
        // otherwise the defender's shield goes first, and health only when no shield is left.
        if (attacker.Health.OneHitKill)
        {
            // Shutdown defender
            if (isReflected)
            {
                attacker.Health.Calculation = 0;

                if (ReflectedOneHitKill != null)
                {
                    ReflectedOneHitKill(attacker, defender);
                }
            }
            else if (defender.Shield.Calculation > 0)
            {
                defender.Shield.Calculation = 0;

                if (OneHitKillShield != null)
                {
                    OneHitKillShield(attacker, defender);
                }
            }
            else
            {
                defender.Health.Calculation = 0;

                if (OneHitKillHealth != null)
                {
                    OneHitKillHealth(attacker, defender);
                }
            }

            return new AttackResult(attacker.Shield.Difference, attacker.Health.Difference, defender.Shield.Difference, defender.Health.Difference);
        }


        // A shield one-hit kill only strips the defender's shield and the normal attack still
        // follows.
        if (attacker.Shield.OneHitKill)
        {
            defender.Shield.Calculation = 0;

            if (OneHitKillShield != null)
            {
                OneHitKillShield(attacker, defender);
            }
        }

        darkRitualDamageBonus = 1;
        darkRitualHealthBonus = 1;
        rocketDamageMultiplier = 1;

        // Dark Ritual boosts damage for player attackers and the health bonus for enemies; all
        // multipliers default to 1.
        DataMage mageData = (DataMage)SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;
        if (attacker.Party == Parties.Player)
        {
            darkRitualDamageBonus = mageData.GetValue(Data.UpgradeTypes.SpellDarkRitual, mageData.DarkRitualCounter);
            if (SpellController.Instance.IsSpellActive(Spells.Rocket))
            {
                rocketDamageMultiplier = 2;
            }
        }
        else
        {
            darkRitualHealthBonus = mageData.GetValue(Data.UpgradeTypes.SpellDarkRitual, mageData.DarkRitualCounter);
        }

        // Determine base damage
        damage = usePerSecond ? attacker.DamagePerSecond : attacker.DamagePerClick;

        // A slowed attacker deals less damage
        if (attacker.Slowed)
        {
            // Uses the opposing side's slow factor; for example a factor of 0.25 leaves 75% of the
            // damage.
            float slowMultiplier = 1f - (float)(attacker.Party == Parties.Player ? ValueMediators.Enemy : ValueMediators.Player).GetSlowFactor();
            damage *= slowMultiplier;
        }

        /// Determine damage conversion by comparing attackers channels to defenders resistances.
        /// Increases damage, if the attackers channel is higher than the defenders resistance in this channel.
        /// Decreases damage, if the attackers channel is lower than the defenders resistance in this channel.
        double channelBonus = 0;
        foreach (Entity.DamageChannel channel in Channels)
        {
            // Average over all channels of (1+bonus)/(1+resistance). Bonus 1 against resistance 0
            // in one of two channels gives (2+1)/2 = 1.5.
            channelBonus += (1 + attacker.GetChannelBonus(channel)) / (1 + defender.GetChannelResistance(channel));
        }
        damage *= channelBonus / Channels.Length;

        /// The higher the damage, the more shields or health will be removed
        damage *= darkRitualDamageBonus;            // Damage multiplier (Spells)
        damage *= rocketDamageMultiplier;           // Damage multiplier (Spells)

        // Increases damage, if the attackers critical bonus is higher than the defenders critical resistance
        if (isCriticalHit)
        {
            damage *= (1 + attacker.CriticalBonus) / (1 + defender.CriticalResistance);
        }

        // Increases damage, if the defenders health points are below a certain percentage of its maximum
        if (defender.Health.Calculation < defender.Health.CalculationMax * attacker.DeathBlow)
        {
            damage *= 2;
        }

        // Increases damage, if the attackers health points are below a certain percentage of its maximum
        if (attacker.Health.CalculationMax != 0)
        {
            // Guarded against a zero maximum. With BonusWoundsDamage 1 and half health the damage
            // is multiplied by 1.5.
            damage *= 1 + attacker.BonusWoundsDamage * (1 - (attacker.Health.Calculation / attacker.Health.CalculationMax));
        }

        // Decreases damage, if the defenders health points are below a certain percentage of its maximum
        if (defender.Health.CalculationMax != 0)
        {
            damage /= 1 + defender.BonusWoundsResistance * (1 - (defender.Health.Calculation / defender.Health.CalculationMax));
        }

        // Pain takes a share of the attacker's own maximum, capped by what it has, and that amount
        // is added to the damage dealt.
        damageShieldAttacker = Math.Min(attacker.Shield.Calculation, attacker.Shield.Pain * attacker.Shield.CalculationMax);
        attacker.Shield.Calculation -= damageShieldAttacker;

        damageHealthAttacker = Math.Min(attacker.Health.Calculation, attacker.Health.Pain * attacker.Health.CalculationMax);
        attacker.Health.Calculation -= damageHealthAttacker;

        damage += damageHealthAttacker;
        damage += damageShieldAttacker;
        // The pain is taken above; the wounds left for the end are those of a reflected attack.
        damageShieldAttacker = 0;
        damageHealthAttacker = 0;

        /// An attacker or defender may restore its shield power, if the shield is above 0
        defenderStealsShield = defender.Shield.Steal;

        // Shield restoring needs the defender to still have a shield; Steal sends the restore to
        // the defender instead of the attacker.
        if (defender.Shield.Calculation > 0)
        {
            // Does the defender steal the shield points of the attacker
            if (defenderStealsShield)
            {
                healShieldDefender += defender.Shield.Restore * defender.Shield.CalculationMax;
            }
            else
            {
                healShieldAttacker += attacker.Shield.Restore * attacker.Shield.CalculationMax;
            }
        }

        // Health and shields might shutdown
        if (attacker.Shield.Full)
        {
            if (defenderStealsShield)
            {
                // Does the defender steal the shield points of the attacker
                defender.Shield.Calculation = defender.Shield.CalculationMax;
            }
            else
            {
                attacker.Shield.Calculation = attacker.Shield.CalculationMax;
            }
        }

        // An attacker or defender may restore its health power
        defenderStealsHealth = defender.Health.Steal;
        // Does the defender steal the health points of the attacker
        if (defenderStealsHealth)
        {
            healHealthDefender += defender.Health.Restore * defender.Health.CalculationMax;
        }
        else
        {
            healHealthAttacker += attacker.Health.Restore * attacker.Health.CalculationMax;
        }

        // Health and shields might shutdown
        if (attacker.Health.Full)
        {
            if (defenderStealsHealth)
            {
                // Does the defender steal the health points of the attacker
                defender.Health.Calculation = defender.Health.CalculationMax;
            }
            else
            {
                attacker.Health.Calculation = attacker.Health.CalculationMax;
            }
        }

        // An attacker can suck out the shield or health permanently. Do this before applying healing and damage
        double shieldLeech = defender.Shield.Calculation * darkRitualHealthBonus;
        defender.Shield.Calculation -= Math.Min(shieldLeech, defender.Shield.CalculationMax * attacker.Shield.LeechBonus);
        attacker.Shield.Calculation += Math.Min(shieldLeech, attacker.Shield.CalculationMax * attacker.Shield.LeechBonus);

        // An attackers health point, is set directly, not as a bonus.
        double healthLeech = defender.Health.Calculation;
        defender.Health.Calculation -= Math.Min(healthLeech, defender.Health.CalculationMax * attacker.Health.LeechBonus);
        attacker.Health.Calculation += Math.Min(healthLeech, attacker.Health.CalculationMax * attacker.Health.LeechBonus);

        // Finally apply damage on healthpoint and shield or reflect the attack
        if (isReflected)
        {
            // A reflected attack hits the attacker: Absorption decides the share its shield takes,
            // capped by the shield, and the rest goes to health.
            damageShieldAttacker = Math.Min(attacker.Shield.Absorption * damage, attacker.Shield.Calculation);
            damageHealthAttacker += damage - damageShieldAttacker;
        }
        else
        {
            damageShieldDefender = Math.Min(defender.Shield.Absorption * damage, defender.Shield.Calculation);
            // Shield and health leech on damage depend on what the defender actually loses, at most
            // the shield or health it has.
            healShieldAttacker += damageShieldDefender * attacker.Shield.LeechDamageBonus;

            damageHealthDefender += damage - damageShieldDefender;

            healHealthAttacker += Math.Min(damageHealthDefender, defender.Health.Calculation) * attacker.Health.LeechDamageBonus;
        }
        healShieldAttacker *= darkRitualHealthBonus;

        // Make sure bonus applied is not exceeding maximum
        attacker.Shield.Calculation = Math.Min(attacker.Shield.CalculationMax, attacker.Shield.Calculation + healShieldAttacker);
        defender.Shield.Calculation = Math.Min(defender.Shield.CalculationMax, defender.Shield.Calculation + healShieldDefender);
        attacker.Health.Calculation = Math.Min(attacker.Health.CalculationMax, attacker.Health.Calculation + healHealthAttacker);
        defender.Health.Calculation = Math.Min(defender.Health.CalculationMax, defender.Health.Calculation + healHealthDefender);

        attacker.Shield.Calculation = attacker.Shield.Calculation - damageShieldAttacker;
        defender.Shield.Calculation = defender.Shield.Calculation - damageShieldDefender;
        attacker.Health.Calculation = attacker.Health.Calculation - damageHealthAttacker;
        defender.Health.Calculation = defender.Health.Calculation - damageHealthDefender;

        AttackResult result = GenerateAttackResult(attacker, defender);

        return result;
    }

    /// <summary>
    /// Loss and death count only when a value went from positive to exactly zero. Events fire after
    /// the result is built, with the losing side passed first.
    /// </summary>
    private static AttackResult GenerateAttackResult(IFighter attacker, IFighter defender)
    {
        bool attackerLostShield = attacker.Shield.Value > 0 && attacker.Shield.Calculation == 0;
        bool defenderLostShield = defender.Shield.Value > 0 && defender.Shield.Calculation == 0;
        bool attackerDied = attacker.Health.Value > 0 && attacker.Health.Calculation == 0;
        bool defenderDied = defender.Health.Value > 0 && defender.Health.Calculation == 0;

        AttackResult result = new AttackResult(attacker.Shield.Difference, attacker.Health.Difference, defender.Shield.Difference, defender.Health.Difference);

        if (LostShield != null)
        {
            if (attackerLostShield)
            {
                LostShield(attacker, defender);
            }
            if (defenderLostShield)
            {
                LostShield(defender, attacker);
            }
        }
        if (Died != null)
        {
            if (attackerDied)
            {
                Died(attacker, defender);
            }
            if (defenderDied)
            {
                Died(defender, attacker);
            }
        }
        return result;
    }

    private static void ResetDamageAndHealing()
    {
        damage = 0;
        damageHealthAttacker = 0;
        damageHealthDefender = 0;
        damageShieldAttacker = 0;
        damageShieldDefender = 0;
        healHealthAttacker = 0;
        healHealthDefender = 0;
        healShieldAttacker = 0;
        healShieldDefender = 0;
    }

    public static event FightEvent Died;
    public static event FightEvent LostShield;
    public static event FightEvent OneHitKillHealth;
    public static event FightEvent OneHitKillShield;
    public static event FightEvent ReflectedOneHitKill;
}
