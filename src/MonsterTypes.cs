/// <summary>
/// One bit each: the values are the item types of the item and modifier sheets.
/// </summary>
public enum MonsterTypes
{
	Fire = 1,
	Ice = 2,
	Poison = 4,
	Thunder = 8
}
