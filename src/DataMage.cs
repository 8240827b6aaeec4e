/*
 * Provides the mage spell upgrades. Four spell upgrade types are mapped to spells, and each value,
 * price, cooldown or duration is fetched by building a formula call from the spell name and the
 * level. The constructor sets up the supported types and upgrade information before Load. A dark
 * ritual counter is kept in PlayerPrefs alongside the upgrade levels and cleared on soft reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataMage : Data {
	private int darkRitualCounter;
	private bool darkRitualLoaded = false;

	public DataMage() {
		InitializeSupported();
		InitializeUpgradeInformation();
		Load();
	}

	/// <summary>
	/// The counter is read lazily from PlayerPrefs on first access. The setter writes through at
	/// once, so the stored value and the field stay in step.
	/// </summary>
	public int DarkRitualCounter {
		get {
			if (!darkRitualLoaded) {
				darkRitualCounter = PlayerPrefs.GetInt("DarkRitualCounter", 0);
				darkRitualLoaded = true;
			}
			return darkRitualCounter;
		}
		set {
			darkRitualCounter = value;
			PlayerPrefs.SetInt("DarkRitualCounter", darkRitualCounter);
		}
	}

    protected override void InitializeSupported() {
        supported = new List<UpgradeTypes>() {
            UpgradeTypes.SpellMeteor,
            UpgradeTypes.SpellRocket,        
            UpgradeTypes.SpellDarkRitual,
            UpgradeTypes.SpellFlash
        };
    }

	public override double GetValue(UpgradeTypes type, int level = -1) {
		// A level of -1 stands for the currently stored level of the upgrade.
		if (level == -1) {
			level = GetLevel(type);
		}

		if (IsSupportedType(type)) {
            if(GetAssociatedSpell(type) == Spells.DarkRitual) {
                return Evaluator.Evaluate("GetDarkRitualValue(" + level + ")");
            }
            else {
                // For example, SpellMeteor at level 3 evaluates "GetMeteorValue(3)".
                return Evaluator.Evaluate("Get" + GetAssociatedSpell(type).ToString() + "Value(" + level + ")");
            }
		}

        throw UnsupportedUpgradeType(type);
	}

    public override double GetUpgradePrice(UpgradeTypes type, int level, double priceFactor = 1, GameCurrencies currencyProducedByBuilding = GameCurrencies.Default) {
        if(IsSupportedType(type)) {
            // This builds a call such as "GetPriceRocket(4)" and scales the result by priceFactor.
            return Evaluator.Evaluate("GetPrice" + GetAssociatedSpell(type).ToString() + "(" + (level) + ")") * priceFactor;
        }

        throw UnsupportedUpgradeType(type);
    }

	public override void SoftReset() {
		base.SoftReset();
		DarkRitualCounter = 0;
	}

	public static double GetFlashMalus(int level) {
		return Evaluator.Evaluate("GetFlashMalus(" + level + ")");
	}

    public static double GetCooldown(Spells spell, int level) {
		// Dark ritual has its own cooldown curve; every other spell shares GetSpellCooldown.
		if(spell == Spells.DarkRitual) {
			return Evaluator.Evaluate("GetDarkRitualCooldown(" + level + ")");
		}

        return Evaluator.Evaluate("GetSpellCooldown(" + level + ")");
    }

    public static double GetDuration(Spells spell) {
        // The whole name is lower-cased, so DarkRitual reads "darkritualDuration".
        return Evaluator.Evaluate(spell.ToString().ToLower() + "Duration");
    }

    public static Spells GetAssociatedSpell(UpgradeTypes type) {
        switch(type) {
            case UpgradeTypes.SpellFlash: {
                return Spells.Flash;
            }
            case UpgradeTypes.SpellMeteor: {
                return Spells.Meteor;
            }
			case UpgradeTypes.SpellDarkRitual: {
				return Spells.DarkRitual;
			}
            case UpgradeTypes.SpellRocket: {
                return Spells.Rocket;
            }
            default: {
                // Any upgrade type outside the four spell types throws.
                throw new System.Exception("Unable to find Spell for UpgradeType " + type);
            }
        }
    }
}
