using UnityEngine;

using System;

/// <summary>
/// Represents a boolean or numerical fighting property.
/// </summary>
public class FighterProperty : IFighterProperty
{
	public Changed OnValueChanged;
	
	private Fighter parent;
	
	/// <summary>
	/// The fighter notified about value changes.
	/// </summary>
	public Fighter Parent
	{
		get { return parent; }
		// Unsubscribes the old parent first, so reassigning the parent never notifies two fighters
		// or the same one twice.
		set
		{
			if (parent != null)
				OnValueChanged -= parent.OnPropertyChanged;
			
			parent = value;
			
			if (parent != null)
				OnValueChanged += parent.OnPropertyChanged;
		}
	}
	
	#region boolean props
	
	/// <summary>
	/// Like the Fighter chances, the mediator's percentages are scaled by 0.01 in Setup.
	/// </summary>
	private float chanceFull = 0f;
	
	/// <summary>
	/// The boolean property.
	/// </summary>
	/// <value>
	/// The full event.
	/// </value>
	public bool Full { get { return random01() < chanceFull; } }
	
	private float chanceOneHitKill = 0f;
	
	/// <summary>
	/// The boolean property.
	/// </summary>
	/// <value>
	/// The one hit kill event.
	/// </value>
	public bool OneHitKill { get { return random01() < chanceOneHitKill; } }
	
	private float chanceSteal = 0f;
	
	/// <summary>
	/// The boolean property. 
	/// </summary>
	/// <value>
	/// The steal event.
	/// </value>
	public bool Steal { get { return random01() < chanceSteal; } }
	
	#endregion
	
	#region numeric props
	
	private double value = 0.0;
	private double valueMax = 0.0;
	
	/// <summary>
	/// The numeric property.
	/// </summary>
	/// <value>
	/// The value.
	/// </value>
	public double Value
	{
		get { return value; }
		set
		{
			// Assigning an equal value fires no event. ValueMax, by contrast, always fires.
			if (this.value == value) return;
			
			this.value = value;
			
			if (OnValueChanged != null)
				OnValueChanged(this);
		}
	}
	
	/// <summary>
	/// The numeric property.
	/// </summary>
	/// <value>
	/// The valueMax.
	/// </value>
	public double ValueMax
	{
		get { return valueMax; }
		set {
			this.valueMax = value;
			
			if (OnValueChanged != null)
				OnValueChanged(this);
		}
	}
	
	#endregion
	
	#region properties used for damage calculation
	
	public double Absorption { get; private set; }
	
	public float LeechBonus { get; private set; }
	
	public float LeechDamageBonus { get; private set; }
	
	public float Pain { get; private set; }
	
	public float Restore { get; private set; }
	
	#endregion
	
	#region temporary values doe to SpellControlFullUpgrades or SpellOneShotResistance
	
	/// <summary>
	/// Gets the difference of Value and Calculation.
	/// </summary>
	/// <value>
	/// The difference.
	/// </value>
	public double Difference
	{
		get
		{
			// Positive when the real value is above the temporary calculation. Example: Value 80
			// and Calculation 50 give 30.
			return Value - Calculation;
		}
	}
	
	/// <summary>
	/// This value represents the temporary value of the this.Value property.
	/// If you want to apply the Calculation value on this.Value call method ApplyTemporaryValuesOnRealValues();
	/// </summary>
	/// <returns>The calculation.</returns>
	public double Calculation { get; set; }

	/// <summary>
	/// This value represents the temporary value of the this.ValueMax property.
	/// </summary>
	/// <returns>The calculation max.</returns>
	public double CalculationMax { get; set; }
	
	#endregion
	
	
	
	public delegate void Changed(FighterProperty trigger);

	public FighterProperty()
	{
		
	}


	#region temporary values doe to SpellControlFullUpgrades or SpellOneShotResistance

	/// <summary>
	/// Initializes the temporary values with values of this fighter property.
	/// </summary>
	public void ApplyRealValuesOnTemporaryValues()
	{
		Calculation = Value;
		CalculationMax = ValueMax;
	}

	/// <summary>
	/// Initializes the property values with the temporary values of this fighter property.
	/// </summary>
	/// <remarks>This method should only be called in between a fight!</remarks>
	public void ApplyTemporaryValuesOnRealValues()
	{
		// Each setter notifies the parent. With the parent Entity, a Value of 0 or less here can
		// end the fight.
		Value = Calculation;
		ValueMax = CalculationMax;
	}
	#endregion

	public void Setup(ValueMediator mediator, string type, string mode)
	{
		this.LeechBonus = (float)mediator.GetLeech(type,mode) * 0.01f;
		this.LeechDamageBonus = (float)mediator.GetLeechDamage(type,mode);

		this.chanceFull = (float)mediator.GetFullHealChance(type,mode) * 0.01f;
		this.chanceOneHitKill = (float)mediator.GetOneHitKillChance(type,mode) * 0.01f;
		// Steal chance depends only on the type, not on the mode.
		this.chanceSteal =(float)mediator.GetStealChance(type) * 0.01f;

		// Absorption is set only for "Shield"; health keeps the default of 0.
		if(type == "Shield")
		{
            this.Absorption = mediator.GetShieldAbsorption();
		}

		this.Pain = (float)mediator.GetPain(type,mode) * 0.01f;
		this.Restore = (float)mediator.GetRestoreFactor(type,mode) * 0.01f;
	}

	/// <summary>
	/// gets a random float number between 0 and 1
	/// </summary>
	/// <returns>The random01.</returns>
	static private float random01()
	{
		return UnityEngine.Random.Range(0f,1f);
	}

}
