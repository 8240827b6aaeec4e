/// <summary>
/// Combat damage types; their names are appended to bonus names (BonusCalculator).
/// </summary>
public enum DamageTypes
{
	Normal,
	Area
}
