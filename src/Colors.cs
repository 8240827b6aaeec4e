/*
 * Holds the game's fixed colour palette, each entry built once by GameUtility.ParseColor from four
 * integer components. It also has two lookups that map an element to its colour. The monster-type
 * lookup and the damage-channel lookup agree: Fire, Ice and Thunder map to their namesake colours
 * and Poison maps to Nature. Any other value of either enum falls through to magenta.
 */
using UnityEngine;

public class Colors
{
	// Density 8 Colors
	public static readonly Color Transparent = GameUtility.ParseColor(255, 255, 255, 0);
    public static readonly Color Normal = GameUtility.ParseColor(41, 39, 37, 255);
    public static readonly Color Fire = GameUtility.ParseColor(223, 60, 18, 256);
    public static readonly Color Nature = GameUtility.ParseColor(109, 188, 0, 256);
    public static readonly Color Ice = GameUtility.ParseColor(0, 185, 247, 256);
    public static readonly Color Thunder = GameUtility.ParseColor(255, 255, 0, 256);

	// Density 16
	public static readonly Color SufficientResources = GameUtility.ParseColor(255, 255, 255, 255);
    public static readonly Color SufficientResourcesOutline = GameUtility.ParseColor(86, 38, 0, 255);
	public static readonly Color SufficientResourcesOutlineBlue = GameUtility.ParseColor(0, 83, 110, 255);
	public static readonly Color InsufficientResources = GameUtility.ParseColor(238, 54, 0, 255);
	public static readonly Color InsufficientResourcesOutline = GameUtility.ParseColor(66, 15, 0, 255);
	public static readonly Color InsufficientResourcesBlack = GameUtility.ParseColor(165, 165, 165, 255);
	public static readonly Color InsufficientResourcesOutlineBlack = GameUtility.ParseColor(64, 64, 64, 255);

	public static readonly Color BrownText = GameUtility.ParseColor(47, 18, 1, 255);

	public static Color GetColorForMonsterType (MonsterTypes type)
	{
		switch (type) {
		case MonsterTypes.Fire:
			return Colors.Fire;
		case MonsterTypes.Ice:
			return Colors.Ice;
		case MonsterTypes.Poison:
			return Colors.Nature;
		case MonsterTypes.Thunder:
			return Colors.Thunder;
		default:
            return Color.magenta;
		}
	}

	/// <summary>
	/// Same mapping as GetColorForMonsterType, so a monster type and a damage channel of the same
	/// element get the same colour.
	/// </summary>
	public static Color GetColorForDamageChannel (Entity.DamageChannel channel)
	{
		switch (channel) {
		case Entity.DamageChannel.Fire:
			return Colors.Fire;
		case Entity.DamageChannel.Ice:
			return Colors.Ice;
		case Entity.DamageChannel.Poison:
			return Colors.Nature;
		case Entity.DamageChannel.Thunder:
			return Colors.Thunder;
		default:
            return Color.magenta;
		}
	}
}
