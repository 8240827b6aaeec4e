/// <summary>
/// Two notification kinds; Win is zero, the default value.
/// </summary>
public enum Notifications
{
	Win,
	Lose
}
