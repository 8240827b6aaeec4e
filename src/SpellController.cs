/*
 * Keeps one Spell for each supported kind in a lazily created singleton and tracks which spells
 * are active. The constructor subscribes to GameController's game tick, so the first access needs
 * GameController.Instance to exist. On each tick, or on the first cast, Initialize waits for
 * SBuildingsContainer, then sets up every spell, hooks its end event and subscribes GameTick to
 * both game and bullet ticks. GameTick advances all spells with true; once FightController exists
 * it also subscribes Tick, which advances them with false on fight ticks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.UI;

public class SpellController
{
	public Image[] Images;
	private static SpellController unique;
	public static SpellController Instance
	{
		get
		{
			if (unique == null)
			{
				unique = new SpellController();
			}
			return unique;
		}
	}

	private Dictionary<Spells, Spell> spells;
	private readonly List<Spell> activeSpells;

	public Dictionary<Spells, Spell> AvailableSpells
	{
		get
		{
			return spells;
		}
	}
	public List<Spell> ActiveSpells
	{
		get
		{
			return activeSpells;
		}
	}

	private bool initialized;
	private bool listening;

	private SpellController()
	{
		// Four spells are created up front. Spells outside this dictionary are reported inactive,
		// and GetSpell returns null for them.
		spells = new Dictionary<Spells, Spell>() 
		{ 
			{Spells.Meteor, new Spell(Spells.Meteor)},
			{Spells.Rocket, new Spell(Spells.Rocket)},
			{Spells.Flash, new Spell(Spells.Flash)},
			{Spells.DarkRitual, new Spell(Spells.DarkRitual)}
		};

		activeSpells = new List<Spell>();
		// Calls Initialize on every game tick; after the first success the guard makes it do
		// nothing.
		GameController.Instance.OnGameTick += delta => Initialize();
	}

	public bool IsSpellActive(Spells spell)
	{
		return spells.ContainsKey(spell) ? spells[spell].IsActive : false;
	}

	/// <summary> 
	/// Enables the passed spell.
	/// The passed spell will become active, if its available
	/// </summary>       
	private void SetSpellActive(Spells spell)
	{
		// Subscriptions are set up on the first game tick or the first cast, whichever comes
		// first, so restored cooldowns tick before any cast.
		Initialize();

		if (spells.ContainsKey(spell))
		{
			// Flash plays no cast sound.
			switch(spell)
			{
				case Spells.Meteor:
				case Spells.Rocket:
				case Spells.DarkRitual:
					AudioController.Instance.PlayAudioClip("fightCast"+spell.ToString());			
						break;
			}

			spells[spell].Enable();
            FightVFX.Instance.Activate();
			// Each cast adds the spell to the list; OnSpellActiveEnd removes it when its active
			// phase ends.
			activeSpells.Add(spells[spell]);
		}
	}

    public void SetSpellActive(string spellName)
    {
        foreach (Spells spell in Enum.GetValues(typeof(Spells)))
        {
            // Matches the enum name exactly, case included; unknown names do nothing.
            if (spell.ToString() == spellName)
            {
                this.SetSpellActive(spell);
                return;
            }
        }
    }

	/// <summary>
	/// Instantly reset the cooldown on every 
	/// spell
	/// </summary>
	public void EndCooldowns()
	{
		foreach (Spell spell in spells.Values)
		{
			spell.EndCooldown();
		}
	}

	public Spell GetSpell(Spells spell)
	{
		if (spells.ContainsKey(spell))
		{
			return spells[spell];
		}

		return null;
	}

	private void Tick(float deltaTime)
	{
		foreach (Spell spell in spells.Values)
		{
			spell.Tick(deltaTime, false);
		}
	}

	private void Initialize()
	{
		// Deferred until SBuildingsContainer exists; initialized prevents a second round of setup
		// and subscriptions.
		if (!initialized && SBuildingsContainer.Instance != null)
		{
			foreach (Spell spell in spells.Values)
			{
				spell.Setup(true);
				spell.OnActiveEnd += OnSpellActiveEnd;
			}
			GameController.Instance.OnGameTick += GameTick;
			GameController.Instance.OnBulletTick += GameTick;

			initialized = true;
		}
	}


	private void OnSpellActiveEnd(Spell spell)
	{
		if (activeSpells.Contains(spell))
		{
			activeSpells.Remove(spell);
		}
	}

	private void GameTick(float deltaTime)
	{
		if (initialized)
		{
			foreach (Spell spell in spells.Values)
			{
				spell.Tick(deltaTime, true);
			}
		}

		// Fight ticks are hooked once, on the first game tick after FightController appears.
		if (!listening && FightController.Instance != null)
		{
			FightController.Instance.OnTick += Tick;
			listening = true;
		}
	}

	private void DeactivateInstant() 
	{
		foreach (Spell spell in spells.Values) 
		{
			spell.EndActive ();
		}
	}
}
