/// <summary>
/// A fight's states; Empty is zero, the default for unset fields.
/// </summary>
public enum FightStates
{
	Empty,
	Starting,
	Running,
	Ending,
	Aborting,
	Paused
}
