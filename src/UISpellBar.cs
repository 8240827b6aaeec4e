/*
 * Keeps the spell buttons in step with each spell's state. Initialize pairs every spell type
 * except Resource with the buttons whose names contain it, and subscribes Refresh to the spell
 * events, the fight ticks and the academy data; OnDestroy takes these off again. Each refresh
 * makes a button interactable only when its spell is usable and upgraded. Otherwise it shows an
 * overlay tinted and filled by the spell's active or cooldown progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpellBar : MonoBehaviour
{
	private static readonly Color cActive = new Color(0.1f, 0.1f, 0.1f, 0.5f);
	private static readonly Color cCooldown = new Color(0.1f, 0.1f, 0.25f, 0.5f);
	private static readonly Color cEnabled = new Color(1f, 1f, 1f, 1f);
	private static readonly Color cDisabled = new Color(0.9f, 0.9f, 0.9f, 0.75f);
	private bool initialized;
	private Dictionary<Spells, Button> buttons = new Dictionary<Spells, Button>();
	public List<Button> SpellButtons;
	public Animator Animator;
	private bool spellbarExpanded;

	private void OnEnable()
	{
		Initialize();
		Refresh(null);
	}

	private void Initialize()
	{
		// Runs once. If anything throws, the exception is logged and initialized stays false, so
		// the next OnEnable or Refresh tries again.
		if (initialized)
		{
			return;
		}
		try
		{
			SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData.OnValueChanged += RefreshData;
			foreach (Spells spellType in Enum.GetValues(typeof(Spells)))
			{
				if (spellType != Spells.Resource)
				{
					foreach (Button button in SpellButtons)
					{
						// Matching is case-insensitive containment, so any button whose name
						// includes the spell type's name is paired with it.
						if (button.name.ToLower().Contains(spellType.ToString().ToLower()))
						{
							buttons.Add(spellType, button);
						}
					}
					Spell spell = SpellController.Instance.GetSpell(spellType);
					spell.OnActiveStart += Refresh;
					spell.OnActiveEnd += Refresh;
					spell.OnCooldownEnd += Refresh;
					spell.OnCooldownStart += Refresh;
				}
			}
			FightController.Instance.OnTick += Refresh;
			FightController.Instance.OnTickInBetween += Refresh;
			initialized = true;
		}
		catch (Exception exception)
		{
			Debug.Log(exception);
		}
	}

	/// <summary>
	/// The controllers outlive the bar, so the handlers Initialize added are taken off again.
	/// </summary>
	private void OnDestroy()
	{
		// Without a completed Initialize nothing is counted as subscribed, so nothing is removed.
		if (!initialized)
		{
			return;
		}
		SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData.OnValueChanged -= RefreshData;
		foreach (Spells spellType in Enum.GetValues(typeof(Spells)))
		{
			if (spellType != Spells.Resource)
			{
				Spell spell = SpellController.Instance.GetSpell(spellType);
				spell.OnActiveStart -= Refresh;
				spell.OnActiveEnd -= Refresh;
				spell.OnCooldownEnd -= Refresh;
				spell.OnCooldownStart -= Refresh;
			}
		}
		FightController.Instance.OnTick -= Refresh;
		FightController.Instance.OnTickInBetween -= Refresh;
	}

	private void RefreshData(Data d)
	{
		Refresh(null);
	}

	private void Refresh(Spell s)
	{
		Initialize();
		// A null spell means refresh all: each paired spell type is refreshed in turn.
		if (s == null)
		{
			foreach (KeyValuePair<Spells, Button> button in buttons)
			{
				Refresh(SpellController.Instance.GetSpell(button.Key));
			}
			return;
		}
		// The upgrade type is "spell" plus the lowercased spell type. A level of 0 keeps the
		// button disabled even when the spell is usable.
		Data.UpgradeTypes type = Data.ParseType("spell" + s.Type.ToString().ToLower());
		int level = Values.Level(ValueMediators.Player, type);
		bool hasLevel = level > 0;
		buttons[s.Type].interactable = s.IsUsable && hasLevel;
		Image image = buttons[s.Type].transform.GetChild(0).GetComponent<Image>();
		image.color = ((s.IsUsable && hasLevel) ? cEnabled : cDisabled);
		image = buttons[s.Type].transform.GetChild(1).GetComponent<Image>();
		image.gameObject.SetActive(!(s.IsUsable && hasLevel));
		// While the overlay shows, an active spell fills it by NormalizedDuration in the active
		// tint, and any other spell, including one at level 0, fills it by NormalizedCooldown.
		if (image.gameObject.activeSelf)
		{
			image.color = (s.IsActive ? cActive : cCooldown);
			image.fillAmount = (s.IsActive ? s.NormalizedDuration : s.NormalizedCooldown);
		}
	}

	private void Refresh(float deltaTime)
	{
		Refresh(null);
	}

	public void EnableSpell(string spellName)
	{
		SpellController.Instance.SetSpellActive(spellName);
		ToggleSpellbar();
	}

	public void ToggleSpellbar()
	{
		Animator.SetTrigger(spellbarExpanded ? "Collapse" : "Expand");
		spellbarExpanded = !spellbarExpanded;
	}
}
