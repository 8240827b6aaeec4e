/// <summary>
/// A side of a fight as AttackPerformer sees it.
/// </summary>
public interface IFighter : IFighterStates
{
	Parties Party { get; }

	double DamagePerSecond { get; }

	double DamagePerClick { get; }

	float BonusWoundsDamage { get; }

	float BonusWoundsResistance { get; }

	double CriticalBonus { get; }

	double CriticalResistance { get; }

	float DeathBlow { get; }

	double GetChannelBonus(Entity.DamageChannel dc);

	double GetChannelResistance(Entity.DamageChannel dc);
}
