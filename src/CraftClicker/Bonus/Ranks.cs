namespace CraftClicker.Bonus
{
	/// <summary>
	/// One bit each, so modifier pools are bit masks of ranks.
	/// </summary>
	public enum Ranks
	{
		One = 1,
		Two = 2,
		Three = 4,
		Four = 8,
		Five = 16
	}
}
