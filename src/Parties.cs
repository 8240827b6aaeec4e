/// <summary>
/// The two sides of a fight; Player is the default value.
/// </summary>
public enum Parties
{
	Player,
	Enemy
}
