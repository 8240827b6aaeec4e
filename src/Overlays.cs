/// <summary>
/// Four overlay kinds; Win is zero, the default value.
/// </summary>
public enum Overlays
{
	Win,
	WinBoss,
	Repeat,
	CatchMonster
}
