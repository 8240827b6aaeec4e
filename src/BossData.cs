using System;
using UnityEngine;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

/// <summary>
/// Controlls the boss data.
/// </summary>
[System.Serializable]
public class BossData : Entity
{
	// -- members

	//configuration
	private const int assumedClicksPerSecond = 10;
	private const float defenseOffenseFactor = 5;
	//singleton
	private static BossData unique;
	//meta data
	[SerializeField] private int level;

	// -- constructors

	private BossData() : base(new FighterProperty(), new FighterProperty(), Parties.Enemy)
	{ }
	
	// -- properties
	
	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	public static BossData Instance
	{
		get
		{
			if (unique == null)
			{
				unique = new BossData();
			}

			return unique;
		}
	}

	public int Level { get { return level; } }
	
	// -- methods

	/// <summary>
	/// Sets up a boss fight version of the structure.
	/// </summary>
	public void Setup(int level, Entity player)
	{
		IFormulaEvaluatorModule fe = ModuleManager.GetModule<IFormulaEvaluatorModule>();
		// The requested level is mapped through the BossLevel formula; health, damage and
		// criticals below use this mapped level.
		this.level = (int) fe.Evaluate("BossLevel(" + level + ")");
        Debug.Log(level + " " + this.level);

		//calculate bonus/resistance values equal for each type

		//first, clear the dicts
		typeBonus.Clear();
		// Both dictionaries are refilled from scratch on every setup, so repeated calls don't hit
		// duplicate keys.
		typeResistance.Clear();

		//bonus
		double typeBonusValue = DataFight.GetEnemyBonusValue(FightController.Instance.LevelCurrent);
		foreach (Entity.DamageChannel ch in channels)
		{
			typeBonus.Add(ch, typeBonusValue);
		}

		//resistance
		double resistance = DataFight.GetEnemyResistance(FightController.Instance.LevelCurrent) * channels.Length;
		double weight;
		foreach (ResistanceWeight rw in FightController.Instance.DataFight.EnemyResistances)
		{
			weight = rw.GetWeight(FightController.Instance.LevelCurrent);
			typeResistance.Add(rw.Channel, resistance * weight);
		}

		//Critial bonus/resistance
		CriticalBonus = player.CriticalBonus;
		// These copies from the player are overwritten a few lines below by the level-based
		// values.
		CriticalResistance = player.CriticalResistance;

		//setup dps, health
		Health.ValueMax = DataFight.GetEnemyHealth(this.level);
		Health.Value = Health.ValueMax;
		DamagePerSecond = DataFight.GetEnemyDamagePerSecond(this.level);
		CriticalBonus = DataFight.GetEnemyCriticalBonus(this.level);
		CriticalResistance = DataFight.GetEnemyCriticalResistance(this.level);
	}

	public override void Initialize()
	{

	}
}
