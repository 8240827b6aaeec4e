/// <summary>
/// The states of a fighter that an attack reads.
/// </summary>
public interface IFighterStates
{
	IFighterProperty Health { get; }

	bool Reflected { get; }

	bool Slowed { get; }

	IFighterProperty Shield { get; }

	bool Stunned { get; }
}
