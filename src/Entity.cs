/*
 * Holds one fighter's combat stats and reports changes to them: damage per click and per second,
 * critical values, per-channel bonus and resistance, health and shield. A player's stats come from
 * building upgrade data, and an enemy's come from level-based fight data. The constructor
 * subscribes so that a fight start re-runs the refresh, and a fight end or abort restores full
 * health. Health and shield changes reach FireChanged through the Fighter property callback, which
 * raises OnChanged and ends the active fight when health drops to zero. For the player, the
 * channel getters scale the stored values at query time.
 */
using UnityEngine;
using System.Collections.Generic;

using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

using System;

/*
 * used to calculate bonus/resistance values of a given attacker/defender pair
 */

/// <summary>
/// Represents a fighting unit (npc | player)
/// </summary>
public class Entity : Fighter
{
	/// <summary>
	/// Every DamageChannel value, currently four. The refreshes loop over it, and RefreshEnemy uses
	/// its Length as a multiplier.
	/// </summary>
	protected static readonly DamageChannel[] channels = Enum.GetValues(typeof(DamageChannel)) as Entity.DamageChannel[];
	
	/// <summary>
	/// Occurs when the this instance changed.
	/// </summary>
	public event EntityCallback OnChanged;
	
	/// <summary>
	/// Up to this level enemies cannot cause damage.
	/// </summary>
	/// <value>
	/// The damage protection level.
	/// </value>
	private int damageProtectionLevel;
	
	/// <summary>
	/// Only RefreshEnemy switches this flag, comparing the current level against
	/// damageProtectionLevel.
	/// </summary>
	public bool CanCauseDamage { get { return damageEnabled; } }

	private bool damageEnabled = true;

	/// <summary>
	/// Both maps are cleared and rebuilt on every refresh. A channel without an entry reads as 0 in
	/// the getters.
	/// </summary>
	protected Dictionary<DamageChannel, double> typeBonus = new Dictionary<DamageChannel, double>();

	protected Dictionary<DamageChannel, double> typeResistance = new Dictionary<DamageChannel, double>();
	
	/// <summary>
	/// Field initializers run before the constructor body, so the evaluator is already available
	/// when it is used at the end of the constructor.
	/// </summary>
	private IFormulaEvaluatorModule formlaEvaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
	
	public Entity(FighterProperty health, FighterProperty shield, Parties party) : base(health, shield)
	{
		Party = party;
		
		// Parties other than Player and Enemy get no stats here.
		switch (Party)
		{
			case Parties.Player:
				RefreshPlayer(true);
				break;
			case Parties.Enemy:
				RefreshEnemy(true);
				break;
		}
		
		// Initialize re-runs the party's refresh. ResetHealth refills health after the fight ends
		// or is aborted.
		FightController.Instance.OnStartBegan += Initialize;
		FightController.Instance.OnEndEnd += ResetHealth;
		FightController.Instance.OnAbort += ResetHealth;
		
		// The enemy refresh in the switch above runs before this line, so that first refresh
		// compares the level with 0. Later refreshes use the evaluated value.
		damageProtectionLevel = (int)formlaEvaluator.Evaluate("damageProtectionLevel");
	}
	
	/// <summary>
	/// Dark ritual multiplies damage per click, damage per second and maximum health, but not the
	/// channel bonuses or resistances.
	/// </summary>
	private void RefreshPlayer(bool initial)
	{
		typeBonus.Clear();
		typeResistance.Clear();
		var datamage = (DataMage)SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;
		var darkRitual = datamage.GetValue(Data.UpgradeTypes.SpellDarkRitual, datamage.DarkRitualCounter);
	
		var archersData = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.ArchersAcademy).BuildingData;
		DamagePerClick = Values.Upgrade(ValueMediators.Player, archersData, Data.UpgradeTypes.ArcherDPC) * darkRitual;
		DamagePerSecond = Values.Upgrade(ValueMediators.Player, archersData, Data.UpgradeTypes.ArcherDPS) * darkRitual;
		
		var crystalShopData = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop).BuildingData;
		CriticalBonus = Values.Upgrade(ValueMediators.Player, crystalShopData, Data.UpgradeTypes.CrystalShopArcherCriticalBonus);
	
		var wallData = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Wall).BuildingData;
		var wallResi = Values.Upgrade(ValueMediators.Player, wallData, Data.UpgradeTypes.WallResistance);
	
		Data.UpgradeTypes upgradeKey;
		foreach (DamageChannel channel in Entity.channels)
		{
			// The upgrade type is found by name, for example "ArcherBonusFire" for the Fire
			// channel.
			upgradeKey = Data.FindUpgradeTypeByName("ArcherBonus" + channel.ToString());
			typeBonus.Add(channel, Values.Upgrade(ValueMediators.Player, archersData, upgradeKey));
			// Every channel gets the same wall resistance.
			typeResistance.Add(channel, wallResi);
		}
	
		// This keeps the health ratio across the refresh. Example: 30 of 120 gives 0.25, and a new
		// maximum of 200 gives 50. The initial refresh starts at full health.
		var prev = initial ? 1.0f : Mathf.Clamp01((float)(Health.Value / Health.ValueMax));
		var healthMax = Values.Upgrade(ValueMediators.Player, wallData, Data.UpgradeTypes.WallHealth) * darkRitual;
		Health.Value = healthMax * prev;
		Health.ValueMax = healthMax;
		
		UIFightHUD.Instance.RefreshHealthBars(this, true);

		// This must come after Health.ValueMax is set, because the shield maximum is derived from
		// it.
		CalculateShield(!initial);
		CriticalResistance = 0.0;
	
		FireChanged();
	}

	private void RefreshEnemy(bool initial = false)
	{
		typeBonus.Clear();
		typeResistance.Clear();
		
		DamagePerClick = 0.0;
		DamagePerSecond = DataFight.GetEnemyDamagePerSecond(FightController.Instance.LevelCurrent);
		CriticalBonus = DataFight.GetEnemyCriticalBonus(0);
		
		var vanillaValue = DataFight.GetEnemyBonusValue(FightController.Instance.LevelCurrent);
		foreach (DamageChannel channel in Entity.channels)
			typeBonus.Add(channel, vanillaValue);
		
		Health.Value = DataFight.GetEnemyHealth(FightController.Instance.LevelCurrent);
		Health.ValueMax = Health.Value;
		
		CriticalResistance = DataFight.GetEnemyCriticalResistance(0);
		
		// The base resistance is multiplied by the channel count and then split by each weight.
		// Example: base 10 × 4 = 40, and a weight of 0.25 gives 10 for that channel. Only channels
		// listed in EnemyResistances get an entry, and a channel listed twice makes Add throw.
		var vanillaResi = DataFight.GetEnemyResistance(FightController.Instance.LevelCurrent) * Entity.channels.Length;
		double weight;
		foreach (ResistanceWeight resi in FightController.Instance.DataFight.EnemyResistances)
		{
			weight = resi.GetWeight(FightController.Instance.LevelCurrent);
			typeResistance.Add(resi.Channel, vanillaResi * weight);
		}

		// Without respectOldValues, the shield is refilled to full.
		CalculateShield();
		FireChanged();
		
		UIFightHUD.Instance.RefreshHealthBars(this);

		// Levels up to and including the protection level disable damage.
		if (FightController.Instance.LevelCurrent <= damageProtectionLevel)
			DisableDamage();
		else
			EnableDamage();
	}
	
	/// <summary>
	/// Maximum shield = maximum health × the mediator's shield factor. The current fill ratio is
	/// kept only when respectOldValues is set and the old maximum is nonzero. Example: 20 of 80
	/// with a new maximum of 100 gives 25.
	/// </summary>
	protected void CalculateShield(bool respectOldValues = false)
	{
		var prev = Shield.ValueMax;
		var val = Shield.Value;
		
		var percentage = prev != 0.0 && respectOldValues ? (float)(val / prev) : 1.0f;
		
		var mediator = this.Party == Parties.Player ? ValueMediators.Player : ValueMediators.Enemy;
		
		Shield.ValueMax = Health.ValueMax * mediator.GetShieldMax();
		Shield.Value = Shield.ValueMax * percentage;
	}

	/// <summary>
	/// Allows damage to occur on this object.
	/// </summary>
	public void EnableDamage()
	{
		if (!damageEnabled)
			this.damageEnabled = true;
	}

	/// <summary>
	/// Disallows damage to occur on this object.
	/// </summary>
	public void DisableDamage()
	{
		if (damageEnabled)
			this.damageEnabled = false;
	}
	
	
	public void Refresh(Data data)
	{
		// The data argument is not read. A player refresh keeps the health ratio, while an enemy
		// refresh resets health to full.
		if (this.Party == Parties.Player) RefreshPlayer(false);
		else RefreshEnemy();
	}

	/// <summary>
	/// Called on FightController::FightEvent StartBegan.
	/// </summary>
	public virtual void Initialize()
	{
		if (Party == Parties.Player) RefreshPlayer(true);
		else RefreshEnemy(true);
	}

	/// <summary>
	/// Decreases the health and shield of this instance.
	/// </summary>
	/// <param name="factor">The factor applied to both damage amounts.</param>
	/// <param name="toShield">The amount of shield damage.</param>
	/// <param name="toHealth">The amount of health damage.</param>
	public void TakeDamage(float factor, double toShield, double toHealth)
	{
		// Both amounts are scaled by the factor and applied separately, so damage left over on the
		// shield does not carry into health. NaN or non-positive amounts are ignored, and results
		// are clamped at 0.
		toShield = toShield * factor;
		toHealth = toHealth * factor;
		bool damaged = false;
	
		if (!double.IsNaN(toShield) && toShield > 0.0 && Shield.Value > 0)
		{
			Shield.Value = Math.Max(0.0, Shield.Value - toShield);
			damaged = true;
		}
	
		if (!double.IsNaN(toHealth) && toHealth > 0.0 && Health.Value > 0)
		{
			Health.Value = Math.Max(0.0, Health.Value - toHealth);
			damaged = true;
		}
	
		// Each Value set already reaches FireChanged through OnPropertyChanged, so this is an
		// extra notification.
		if (damaged) FireChanged();
	}

	/// <summary>
	/// Resets the health of this instance to its ValueMax.
	/// </summary>
	public void ResetHealth()
	{
		Health.Value = Health.ValueMax;
		FireChanged();
	}

	private void FireChanged()
	{
		// The IsActive check means a zero-health notification outside an active fight only raises
		// OnChanged. The player wins exactly when the entity whose health hit zero is the enemy.
		if (this.OnChanged != null)
			OnChanged(this);

		if (Health.Value <= 0.0)
		{
			if (!FightController.Instance.IsActive) return;
			FightController.Instance.HasPlayerWon = Party == Parties.Enemy;
			FightController.Instance.EndFight();
			UIFight.Instance.RefreshHud();
		}
	}
	
	public override void OnPropertyChanged(FighterProperty property)
	{
		FireChanged();
	}

	/// <summary>
	/// Gets the resistance towards the given damagechannel.
	/// </summary>
	/// <returns>The resistance value.</returns>
	/// <param name="channel">The damage channel.</param>
	public override double GetChannelResistance(DamageChannel channel)
	{
		// Building data is read on every call, even for enemies, whose result is left unscaled.
		var datamage = (DataMage)SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;
		var darkRitual = datamage.GetValue(Data.UpgradeTypes.SpellDarkRitual, datamage.DarkRitualCounter);
	
		var data = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop).BuildingData;
		var level = Values.Level(ValueMediators.Player, data, Data.UpgradeTypes.PremiumPermanentCombatBuff);
		var premiumBuff = ValueMediators.Player.GetPremiumCombatBuff(data, level);
	
		double result = 0.0;
		// A missing channel yields 0. Player values are multiplied by dark ritual × premium combat
		// buff.
		return (typeResistance.TryGetValue(channel, out result) ? result : 0.0) * (Party == Parties.Player ? darkRitual * premiumBuff : 1.0);
	}
	
	
	/// <summary>
	/// Gets the any channels bonus.
	/// </summary>
	/// <returns>The channels bonus.</returns>
	/// <param name="channel">The damage channel.</param>
	public override double GetChannelBonus(DamageChannel channel)
	{
		var datamage = (DataMage)SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;
		var darkRitual = datamage.GetValue(Data.UpgradeTypes.SpellDarkRitual, datamage.DarkRitualCounter);
	
		var data = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop).BuildingData;
		var level = Values.Level(ValueMediators.Player, data, Data.UpgradeTypes.PremiumPermanentCombatBuff);
		var premiumBuff = ValueMediators.Player.GetPremiumCombatBuff(data, level);
	
		double result = 0.0;
		return (typeBonus.TryGetValue(channel, out result) ? result : 0.0) * (Party == Parties.Player ? darkRitual * premiumBuff : 1.0);
	}

	public enum DamageChannel
	{
		Fire = 0,
		Ice = 1,
		Thunder = 2,
		Poison = 3
	}

	public delegate void EntityCallback(Entity changed);
}
