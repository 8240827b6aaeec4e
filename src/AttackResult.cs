/// <summary>
/// Immutable outcome of one attack, built by AttackPerformer from each fighter's shield and health
/// Difference values.
/// </summary>
public struct AttackResult
{
    public AttackResult(
        double attackerShield, double attackerHealth,
        double defenderShield, double defenderHealth)
    {
        // Attacker values fill the Bonus properties and defender values fill the Damage
        // properties; each fighter's shield argument comes before its health.
        HealthBonus = attackerHealth;
        ShieldBonus = attackerShield;
        HealthDamage = defenderHealth;
        ShieldDamage = defenderShield;
    }
    public double ShieldBonus { get; private set; }
    public double HealthBonus { get; private set; }
    public double ShieldDamage { get; private set; }
    public double HealthDamage { get; private set; }

    public override string ToString()
    {
        return GetType().Name + string.Format("(HealthDamage = {0}, ShieldDamage = {1}, HealthBonus = {2}, ShieldBonus = {3})", HealthDamage, ShieldDamage, HealthBonus, ShieldBonus);
    }
}
