/// <summary>
/// A fighter's health or shield: real values, the temporary Calculation values an attack works
/// on, and the chances and bonuses set up from the mediator.
/// </summary>
public interface IFighterProperty
{
	bool Full { get; }

	bool OneHitKill { get; }

	bool Steal { get; }

	double Value { get; set; }

	double ValueMax { get; set; }

	double Absorption { get; }

	float LeechBonus { get; }

	float LeechDamageBonus { get; }

	float Pain { get; }

	float Restore { get; }

	double Difference { get; }

	double Calculation { get; set; }

	double CalculationMax { get; }

	void ApplyRealValuesOnTemporaryValues();

	void Setup(ValueMediator mediator, string type, string mode);
}
