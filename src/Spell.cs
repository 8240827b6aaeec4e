/*
 * Tracks one spell's active and cooldown phases and raises an event at each change. Enable starts
 * the active phase and applies effects by spell type, Tick counts the duration down, EndActive
 * switches to cooldown, and Tick or EndCooldown clears it. CooldownMax and DurationMax come lazily
 * from Setup, which most public members call first. The cooldown is stored in PlayerPrefs under
 * the spell type's name, so a constructed spell resumes a remaining cooldown.
 */
using UnityEngine;
using System;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

public class Spell
{
		public delegate void SpellEvent (Spell s);
		public SpellEvent OnActiveStart;
		public SpellEvent OnActiveEnd;
		public SpellEvent OnPerformAction;
		public SpellEvent OnCooldownStart;
		public SpellEvent OnCooldownEnd;
		private int actionsPerSecond;
		private float meteorAttackTimer;

		/// <summary>
		/// Starts true so the first Setup computes the maxima; Setup(true) recomputes them, for
		/// example after an upgrade.
		/// </summary>
		private bool invalid = true;

		public Spells Type { get; private set; }

		public bool IsActive { get; private set; }
		
		public bool IsCooling { get; private set; }
		
		public bool IsUsable {
				get {
						Setup ();
						// A spell whose CooldownMax is zero or less is never reported usable.
						return !IsActive && !IsCooling && CooldownMax > 0;
				}
		}
		
		public float Duration { get; private set; }
		
		public float DurationMax { get; private set; }
		
		public float NormalizedDuration {
				get { return Duration / DurationMax; }
		}
		
		public float Cooldown { get; set; }

		public Spell (Spells type)
		{
				Type = type;
				Load ();
				// A positive cooldown loaded from PlayerPrefs puts the spell straight back into
				// cooling.
				IsCooling = Cooldown > 0;
		}
		
		public float CooldownMax { get; private set; }
		
		public float NormalizedCooldown {
				get { return Cooldown / CooldownMax; }
		}

		public void Enable ()
		{
				Setup ();
				// Both ratios divide by a maximum; if DurationMax is 0 with Duration 0, the ratio
				// is NaN, NaN <= 0 is false, and the spell does not start.
				if (NormalizedCooldown <= 0 && NormalizedDuration <= 0) {
						IsActive = true;
						Duration = DurationMax;
						if (Type == Spells.DarkRitual)
								(SBuildingsContainer.Instance.GetBuilding (BuildingTypes.MagesAcademy)
										.BuildingData as DataMage).DarkRitualCounter++;
						if (Type == Spells.Meteor) {
								IFormulaEvaluatorModule formulaEval = ModuleManager.GetModule<IFormulaEvaluatorModule> ();
								// The formula result is truncated to an int; a value below 1 gives
								// 0, and Tick then fires no meteor actions.
								actionsPerSecond = (int)formulaEval.Evaluate ("meteorValueBase");
						}
						
						if (Type == Spells.Flash) {
								
								
								double playerDamage = AttackPerformer
										.CalculateAttack (true, ClickerController.Instance.FightClicker.Player,
												ClickerController.Instance.FightClicker.Enemy).HealthDamage;
						
								double enemyDamage = AttackPerformer
										.CalculateAttack (false, ClickerController.Instance.FightClicker.Player,
												ClickerController.Instance.FightClicker.Enemy).HealthDamage;
						
								IFormulaEvaluatorModule formulaEval = ModuleManager.GetModule<IFormulaEvaluatorModule> ();
						
								double clicksPerSecond = formulaEval.Evaluate ("enemyAssumedClicksPerSecond");
						
								double flashBaseValue = formulaEval.Evaluate ("flashValueBase");
						
								// With player damage 10, enemy damage 4, 3 assumed clicks per
								// second and a base of 5, dmg is 22 and hitForce is 28.
								double dmg = playerDamage + enemyDamage * clicksPerSecond; // one second nr for one enemy+ player click.
						
								double hitForce = 1 + flashBaseValue + dmg;
						
								FightDetails.Instance.FlashDamageText.text = hitForce.ToString ();
						
								ClickerController.Instance.FightClicker.Enemy.TakeDamage (1, 0, hitForce);
						}
					
						if (OnActiveStart != null) {
								OnActiveStart (this);
						}
				}
		}

		public void Tick (float deltaTime, bool cooldown = false)
		{
				Setup ();
				if (!cooldown) {
						if (IsActive) {
								Duration -= deltaTime;
								if (Type == Spells.Meteor) {
										meteorAttackTimer += deltaTime;
										if (OnPerformAction != null && actionsPerSecond > 0) {
												var actionInterval = 1f / actionsPerSecond;
												
												
												// Fires one action per elapsed 1/actionsPerSecond
												// and carries the remainder forward, so a long frame
												// can fire several. With 4 actions per second and a
												// 0.6 s frame, actionInterval is 0.25, two actions fire and
												// 0.1 s is kept.
												while (meteorAttackTimer > actionInterval) {
														OnPerformAction (this);
														meteorAttackTimer -= actionInterval;
												}
										}
								}
			
								// Ending goes through EndActive so the cooldown and its events
								// start in the same tick the duration runs out.
								if (Duration <= 0) {
										EndActive ();
								}
						} else if (IsCooling) {
								// Saved on every tick so the remaining cooldown survives a
								// restart.
								Cooldown -= deltaTime;
								Save ();
								if (Cooldown <= 0) {
										// Clamped so an overshoot does not leave a negative value
										// in storage.
										Cooldown = 0;
										IsCooling = false;
					
										if (OnCooldownEnd != null) {
												OnCooldownEnd (this);
										}
								}
						}
				} else if (IsCooling) {
						// The cooldown-only path does not move an active spell; the cooldown is saved
						// as above.
						Cooldown -= deltaTime;
						Save ();
						if (Cooldown <= 0) {
								Cooldown = 0;
								IsCooling = false;
				
								if (OnCooldownEnd != null) {
										OnCooldownEnd (this);
								}
						}
				}
		}

		public void EndActive ()
		{
				Setup ();
				if (!IsActive)
						return;
		
				Duration = 0;
				IsActive = false;
				IsCooling = true;
				Cooldown = CooldownMax;
				// The integer overload gives 0 to 99, so a halve chance of 25 halves the cooldown
				// on draws 0 to 24, a 25 percent chance.
				double drawnNumber = UnityEngine.Random.Range (0, 100);
				double halveCooldownchance = ValueMediators.Player.GetSpellCooldownHalveChance ();
			
				if (drawnNumber < halveCooldownchance) {
						Cooldown /= 2;
				}
		
				if (OnActiveEnd != null) {
						OnActiveEnd (this);
				}
		
				if (OnCooldownStart != null) {
						OnCooldownStart (this);
				}
		}

		public void EndCooldown ()
		{
				Setup ();
				if (!IsCooling)
						return;
		
				IsCooling = false;
				Cooldown = 0;
				Save ();

				if (OnCooldownEnd != null) {
						OnCooldownEnd (this);
				}
		}

		public void Setup (bool force = false)
		{
				if (force || invalid) {
						CooldownMax = (float)(Values.Upgrade (ValueMediators.Player,
								Data.GetAssociatedUpgradeType (Type)));
						DurationMax = Values.SpellDuration
								(Data.GetAssociatedUpgradeType (Type));
						invalid = false;
				}
		}

		private void Save ()
		{
				// The enum name is the key, so each spell type keeps one shared stored cooldown.
				PlayerPrefs.SetFloat (Type.ToString (), Cooldown);
		}

		private void Load ()
		{
				Cooldown = PlayerPrefs.GetFloat (Type.ToString (), 0f);
		}
		
		
}
