using UnityEngine;
using System;

/// <summary>
/// Represents the base interaction for Entities.
/// </summary>
public abstract class Fighter : IFighter, IFighterStates
{
	private float chanceSlow = 0.0f;
	private float chanceReflect = 0.0f;
	
	/// <summary>
	/// Returns this instances channels bonus value.
	/// </summary>
	/// <returns>The channels bonus.</returns>
	/// <param name="dc">Your damage channel.</param>
	public abstract double GetChannelBonus(Entity.DamageChannel dc);
	
	/// <summary>
	/// Returns the resistance value towards a damage channel.
	/// </summary>
	/// <returns>The channel resistance.</returns>
	/// <param name="dc">Your damage channel.</param>
	public abstract double GetChannelResistance(Entity.DamageChannel dc);
	
	/// <summary>
	/// Notify the instance that some of its properties changed.
	/// </summary>
	/// <param name="property">The changed property.</param>
	public abstract void OnPropertyChanged(FighterProperty property);
	
	public Fighter(FighterProperty health, FighterProperty shield)
	{
		health.Parent = this;
		this.Health = health;
		
		shield.Parent = this;
		this.Shield = shield;
	}
	
	#region I think my App Developement 4 Lecturer would approve of this ...
	
	protected ValueMediator MyMediator
	{
		get
		{
			return Party == Parties.Player ? ValueMediators.Player : ValueMediators.Enemy;
		}
	}
	
	#endregion

	/// <summary>
	/// The owning party of this fighter.
	/// </summary>
	/// <value>
	/// The party of this fighter.
	/// </value>
	public Parties Party { get; protected set; }
	public double DamagePerSecond { get; set; }
	public double DamagePerClick { get; set; }
	/// <summary>
	/// BonusWoundsDamage, BonusWoundsResistance and DeathBlow have private setters; of these, only
	/// DeathBlow is set in this class.
	/// </summary>
	public float BonusWoundsDamage { get; private set; }
	public float BonusWoundsResistance { get; private set; }
	public double CriticalBonus { get; set; }
	public float DarkRitualHealthBonus { get; set; }
	public float DarkRitualDamageBonus { get; set; }
	public double CriticalResistance { get; set; }
	public float DeathBlow { get; private set; }
	
	#region IFighterStates implementation
	
	/// <summary>
	/// The boolean state cannot be triggered individually.
	/// </summary>
	/// <value>
	/// If this instance has been slowed,
	/// </value>
	public bool Fast { get { return UnityEngine.Random.Range(0.0f, 1.0f) < chanceSlow; } }

	/// <summary>
	/// The health property.
	/// </summary>
	/// <value>
	/// The health property of this instance.
	/// </value>
	public IFighterProperty Health { get; protected set; }
	
	/// <summary>
	/// The boolean state cannot be triggered individually.
	/// </summary>
	/// <value>
	/// If this instance has been reflected,
	/// </value>
	public bool Reflected { get { return UnityEngine.Random.Range(0.0f, 1.0f) < chanceReflect; } }

	/// <summary>
	/// The boolean state cannot be triggered individually.
	/// </summary>
	/// <value>
	/// If this instance has been slowed.
	/// </value>
	public bool Slowed
	{
		get
		{
			// Same test as Fast, using the same chanceSlow, but with a separate random draw.
			return chanceSlow > UnityEngine.Random.Range(0.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// The shield property.
	/// </summary>
	/// <value>
	/// The shield property of this instance.
	/// </value>
	public IFighterProperty Shield { get; protected set; }

	/// <summary>
	/// The spell regeneration value.
	/// </summary>
	public float SpellRegeneration { get; protected set; }
	
	/// <summary>
	/// The boolean state cannot be triggered individually.
	/// </summary>
	/// <value>
	/// If this instance has been stunned.
	/// </value>
	public bool Stunned { get; protected set; }
	
	#endregion	

	/// <summary>
	/// Setup the values for this instance.
	/// </summary>
	public void CalculatePerClickBonus()
	{
		// Mode "PC" means per click and "PS" means per second. Calling one of these replaces all
		// chances set by the other.
		CalculateBonus(MyMediator, "PC");
		Health.Setup(MyMediator, "Health", "PC");
		Shield.Setup(MyMediator, "Shield", "PC");
	}
	public void CalculatePerSecondBonus()
	{
		CalculateBonus(MyMediator, "PS");
		Health.Setup(MyMediator, "Health", "PS");
		Shield.Setup(MyMediator, "Shield", "PS");
	}
	private void CalculateBonus(ValueMediator mediator, string mode)
	{
		// Mediators return percentages; multiplying by 0.01 converts them to probabilities.
		// Example: 25 gives 0.25.
		this.chanceReflect = (float)mediator.GetReflectionChance(mode) * 0.01f;
		this.chanceSlow = (float)mediator.GetSlowChance(mode) * 0.01f;
		this.DeathBlow = (float)mediator.GetDeathblowChance() * 0.01f;
	}
}
