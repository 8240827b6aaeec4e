/*
 * Lazily created singleton that holds the fight's regular and elite monster lists and the boss,
 * and drives them from FightController, SpellController and the fight clicker's enemy. Monsters
 * are added through AddMonster, and the list in use depends on whether the fight is elite. When a
 * fight starts, monsters get types drawn from the enemy's resistance weights and scale in; as the
 * enemy loses health a matching share of them dies; the Flash spell confuses them; and EnableCatch
 * shows crosshairs, marking recommended targets when the premium hint upgrade is owned. A level
 * change clears the chosen types so the next fight sets them up again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterController : IInitializable {
	public delegate void ModeDelegate(bool modeEnabled);

	public ModeDelegate OnCatchEnabled;
	public ModeDelegate OnCatchDisabled;

	private static	MonsterController unique					= null;

	/// <summary>
	/// For each type, the sprite indices handed out since the last reset, which GetIndex tries not
	/// to repeat.
	/// </summary>
	private	Dictionary<MonsterTypes, List<int>> usedIndices		= new Dictionary<MonsterTypes, List<int>>();
	private	List<Monster> monsters				= new List<Monster>();
	private	List<Monster> monstersElite			= new List<Monster>();
	/// <summary>
	/// Set by Reset and cleared by SetupMonsters, so fights within one level keep the same monster
	/// types.
	/// </summary>
	private	bool				hasToSetupMonsters					= true;

	/// <summary>
	/// Maps each resistance channel to the monster type spawned for it, e.g. a Fire resistance
	/// yields Poison monsters.
	/// </summary>
	private static			Dictionary<Entity.DamageChannel, MonsterTypes>			channelMonsterAssociation	= new Dictionary<Entity.DamageChannel, MonsterTypes> {
		{Entity.DamageChannel.Thunder, MonsterTypes.Ice},
		{Entity.DamageChannel.Fire, MonsterTypes.Poison},
		{Entity.DamageChannel.Poison, MonsterTypes.Thunder},
		{Entity.DamageChannel.Ice, MonsterTypes.Fire}
	};
	private						bool				isListeningToClicker;
	private 			Boss 			boss;
	private bool initialized;

	private MonsterController() {}

	private List<Monster>	currentMonsters {
		get {
			return FightController.Instance.IsEliteFight ? monstersElite : monsters;
		}
	}

	public static MonsterController Instance {
		get {
			if(unique == null) {
				unique = new MonsterController();
			}
			return unique;
		}
	}

	/// <summary>
	/// True only after Initialize has found the boss and while the current list holds at least one
	/// monster; the setter changes only the flag.
	/// </summary>
	public bool IsInitialized {
		get {return initialized && currentMonsters.Count != 0;}
		set {initialized = value;}
	}
	/// <summary>
	/// Skips null entries as well as dead monsters.
	/// </summary>
	public int AliveMonsters {
		get {
			int	counter	= 0;
			foreach(var m in currentMonsters) {
				if(m != null && m.Alive) {
					counter++;
				}
			}
			return counter;
		}
	}
	public bool MonstersAreConfused { get; private set;}

	public void Initialize() {
		if(!initialized) {
			// Boss lookup failing leaves initialized false and a retry subscribes again, so each
			// handler is taken off before it is added.
			FightController.Instance.OnEndBegan		-= DisableCatch;
			FightController.Instance.OnEndBegan		+= DisableCatch;
			FightController.Instance.OnAbort		-= DisableCatch;
			FightController.Instance.OnAbort		+= DisableCatch;
			FightController.Instance.OnLevelIndexChanged	-= Reset;
			FightController.Instance.OnLevelIndexChanged	+= Reset;
			SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart	-= ApplySpellState;
			SpellController.Instance.GetSpell(Spells.Flash).OnActiveStart	+= ApplySpellState;
			SpellController.Instance.GetSpell(Spells.Flash).OnActiveEnd		-= ApplySpellState;
			SpellController.Instance.GetSpell(Spells.Flash).OnActiveEnd		+= ApplySpellState;

			FightController.Instance.OnEndBegan		-= ScaleMonstersOut;
			FightController.Instance.OnEndBegan		+= ScaleMonstersOut;
			FightController.Instance.OnAbort		-= DeactivateMonsters;
			FightController.Instance.OnAbort		+= DeactivateMonsters;
			FightController.Instance.OnStartBegan	-= ActivateMonsters;
			FightController.Instance.OnStartBegan	+= ActivateMonsters;
			// The boss is looked up once and kept; if any step fails, the method returns with
			// initialized still false, so the next call tries again.
			if(boss == null) {
				var city = GameObject.Find("City");
				if(city == null) {
					return;
				}
				var parent = GameUtility.GetChild(city.transform, "panel_FightVFX");
				if(parent == null) {
					return;
				}
				boss 	= parent.GetComponentInChildren<Boss>(true);
				if(boss == null) {
					return;
				}
			}
			initialized			= true;
		}
	}

	private void Reset(int index) {
		Reset();
	}

	/// <summary>
	/// A monster that was inactive runs its OnEnable on the way, which resets its animator triggers
	/// and sets Alive; either way, every monster ends up inactive.
	/// </summary>
	private void Reset() {
		ResetUsedIndices();
		foreach(var monster in currentMonsters) {
			monster.gameObject.SetActive(true);
			monster.gameObject.SetActive(false);
		}
		hasToSetupMonsters	= true;
	}

	/// <summary>
	/// Creates one empty list per MonsterTypes value on first use, and clears the existing lists
	/// after that.
	/// </summary>
	private void ResetUsedIndices() {
		if(usedIndices.Count == 0) {
			foreach(MonsterTypes type in System.Enum.GetValues(typeof(MonsterTypes))) {
				usedIndices.Add(type, new List<int>());
			}
		} else {
			foreach(var list in usedIndices.Values) {
				list.Clear();
            }
		}
	}

	/// <summary>
	/// In regular fights, monsters are confused only while Flash is active and its
	/// NormalizedDuration is exactly zero; in boss fights the boss follows IsActive alone.
	/// </summary>
	private void ApplySpellState(Spell spell) {
		if(IsInitialized && spell.Type == Spells.Flash) {
			if(FightController.Instance.IsBossFight) {
				boss.Confuse(spell.IsActive);
			} else {
				ConfuseMonsters(spell.IsActive && spell.NormalizedDuration == 0);
			}
		}
	}

	/// <summary>
	/// Runs when a fight starts: assign types, shuffle, and for regular fights apply the current
	/// Flash state, subscribe once to the enemy's changes, drop destroyed entries and scale in
	/// every used monster.
	/// </summary>
	private void ActivateMonsters() {
		if(IsInitialized) {
			SetupMonsters();
			ShuffleMonsters();
			if(!FightController.Instance.IsBossFight) {
				ApplySpellState(SpellController.Instance.GetSpell(Spells.Flash));
				if(!isListeningToClicker) {
					ClickerController.Instance.FightClicker.Enemy.OnChanged += KillMonsters;
					isListeningToClicker		= true;
				}
				// Destroyed Unity objects compare equal to null, so this removes monsters whose
				// objects are gone.
				currentMonsters.RemoveAll(InvalidMonster);
				foreach(var m in currentMonsters) {
					if(m.Use) {
						m.gameObject.SetActive(true);
						m.Scale(true);
						// The animator is paused and the scale set to zero; Monster.GameTick
						// enables the animator again after a random delay of up to 0.5 s, so
						// monsters appear one after another.
						m.GetComponent<Animator>().enabled	= false;
						m.AnimationDelay					= Random.Range(0.0f, 0.5f);
						m.transform.localScale	= Vector3.zero;
					}
				}
			}
			// The boss is shown and scaled in only in boss fights, and hidden otherwise.
			boss.gameObject.SetActive(FightController.Instance.IsBossFight);
			boss.Scale(FightController.Instance.IsBossFight);
		}
	}

	private static bool InvalidMonster(Monster m) {
		if(m == null) {
			return true;
		} else {
			return false;
		}
	}

	private void ShuffleMonsters() {
		currentMonsters.Shuffle();
	}

	/// <summary>
	/// The share of health lost sets how many monsters should be dead: a health ratio of 0.7 with
	/// 10 monsters gives round(0.3 × 10) = 3. Dead monsters met in the loop count toward that
	/// number, so if the first monster is already dead, only the next two alive ones die.
	/// </summary>
	private void KillMonsters(Entity enemy) {
		if(IsInitialized && enemy.Party == Parties.Enemy && !FightController.Instance.IsBossFight) {
			int amount			= (int)Mathf.Round((1.0f - (float)(enemy.Health.Value / enemy.Health.ValueMax))
				* currentMonsters.Count);
			int	monsterCounter	= 0;
			foreach(var m in currentMonsters) {
				if(m.Alive) {
					if(monsterCounter < amount) {
						m.Die();
						monsterCounter++;
					}
				} else {
					monsterCounter++;
				}
			}
		}
	}

	private void DeactivateMonsters() {
		if(IsInitialized) {
			boss.gameObject.SetActive(false);
			foreach(var m in currentMonsters) {
				m.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs when the fight end begins and lets everything play its scale-out; an abort goes through
	/// DeactivateMonsters instead, which hides them at once.
	/// </summary>
	private void ScaleMonstersOut() {
		if(IsInitialized) {
			boss.Scale(false);
			foreach(var m in currentMonsters) {
				m.Scale(false);
			}
		}
	}

	/// <summary>
	/// The number used is the unlocked count for this level plus 0 or 1 (integer Random.Range
	/// excludes the upper bound), capped by the list size. After a shuffle, every monster is marked
	/// unused and the first entries take the drawn types in order.
	/// </summary>
	private void SetupMonsters() {
		if(IsInitialized) {
			if(hasToSetupMonsters) {
				int monsterAmountMax	= Mathf.Min(currentMonsters.Count,
					DataMonsterCollection.Instance.CountUnlocked(FightController.Instance.LevelCurrent) + Random.Range(0, 2));
				List<MonsterData>		distribution	= GetDistribution(monsterAmountMax);
				currentMonsters.Shuffle();
				foreach(var monster in currentMonsters) {
					monster.Unuse();
				}
				int counter = 0;
				foreach(MonsterData monster in distribution) {
					currentMonsters[counter++].SetType(monster, true);
				}
				hasToSetupMonsters		= false;
			}
			// The boss is set up on every activation of a boss fight, not just after a reset.
			if(FightController.Instance.IsBossFight) {
				boss.Setup(
					DataMonsterCollection.Instance.BossType,
					DataMonsterCollection.Instance.BossPageIndex,
					DataMonsterCollection.Instance.BossHoleIndex);
			}
		}
	}

	public void ConfuseMonsters(bool toConfuse = true) {
		if(FightController.Instance.IsBossFight) {
			boss.Confuse(toConfuse);
		} else {
			foreach(var m in currentMonsters) {
				m.Confuse(toConfuse);
			}
		}
	}

	/// <summary>
	/// Does nothing unless the fight is running, and only logs when no trap is selected; otherwise
	/// it starts bullet time before showing crosshairs.
	/// </summary>
	public void EnableCatch() {
		if(FightController.Instance.IsRunning) {
			if(DataTraps.Instance.CurrentlySelected != null) {
				GameController.Instance.BulletTimeStart(5.0f, 0.15f);
				bool		showRecommended		= DataShop.InstancePremium.GetLevel(
					Data.UpgradeTypes.PremiumPermanentCatchHints) > 0;
				if(showRecommended) {
					// Finds the smallest number of unlit torches in the page group of any living
					// monster whose own torch is unlit; it stays 0 when there is no such monster.
					int			leastMonstersMissing	= 0;
					foreach(var m in currentMonsters) {
						if(!m.Alive) {
							// Not possible to catch dead ones
							continue;
						}
						var		group					= DataMonsterCollection.Instance.GetMonstersOnPage(m.Data.PageIndex);
						m.IsTorchLit			= IsTorchOfMonsterLit(m.Data, group);
						if(!m.IsTorchLit) {
							int		missingTorches			= 0;
							foreach(var t in group) {
								if(!IsTorchOfMonsterLit(t, group)) {
									missingTorches++;
								}
							}

							m.TorchesOfGroupMissing	= missingTorches;
							if(leastMonstersMissing == 0 || missingTorches < leastMonstersMissing) {
								leastMonstersMissing	= missingTorches;
							}
						}
					}
					foreach(var m in currentMonsters) {
						if(!m.Alive) {
							// Not possible to catch dead ones
							continue;
						}
						// A monster is recommended when no unlit candidate was found, or when its
						// own torch is unlit and its group ties for fewest missing torches; unlit
						// monsters in groups missing 2 and 3 torches give a least count of 2, so
						// only those in the first group are marked.
						m.SetCatchMode(true, leastMonstersMissing == 0 || (m.TorchesOfGroupMissing == leastMonstersMissing && !m.IsTorchLit));
					}
				} else {
					foreach(var m in currentMonsters) {
						if(!m.Alive) {
							// Not possible to catch dead ones
							continue;
						}
						m.SetCatchMode(true, true);
					}
				}
				if(OnCatchEnabled != null) {
					OnCatchEnabled(true);
				}
			} else {
				Debug.Log("What the hell?! You don't have a trap!");
			}
		}
	}

	/// <summary>
	/// A torch counts as lit when the monster has been caught more often than the least-caught
	/// member of its group; catch counts of 1, 2 and 2 light the two with 2, and equal counts light
	/// none.
	/// </summary>
	private bool IsTorchOfMonsterLit(MonsterData monster, List<MonsterData> group) {
		int leastCaught	= int.MaxValue;
		for(int i = 0; i < group.Count; ++i) {
			if(group[i].TimesCaught < leastCaught) {
				leastCaught	= group[i].TimesCaught;
			}
		}
		return leastCaught < monster.TimesCaught;
	}

	/// <summary>
	/// Clears catch mode on every monster, dead or alive, and notifies listeners with false.
	/// </summary>
	public void DisableCatch() {
		foreach(var m in currentMonsters) {
			m.SetCatchMode(false, false);
		}
		if(OnCatchDisabled != null) {
			OnCatchDisabled(false);
		}
	}

	/// <summary>
	/// Ignores a monster already in its list and any Boss; elite monsters go to the elite list.
	/// </summary>
	public void AddMonster(Monster monster) {
		if((monster.IsElite ? monstersElite : monsters).Contains(monster)) {
			return;
		} else if(monster is Boss) {
			return;
		} else {
			if(monster.IsElite) {
				monstersElite.Add(monster);
			} else {
				monsters.Add(monster);
			}
		}
	}

	private Monster GetRandomMonster() {
		return FightController.Instance.IsBossFight ? boss :
			currentMonsters[Random.Range(0, currentMonsters.Count)];
	}

	/// <summary>
	/// When no monster is alive, it falls back to a random monster from the current list whether
	/// alive or not.
	/// </summary>
	public Monster GetRandomAliveMonster() {
		if(FightController.Instance.IsBossFight) {
			return boss;
		} else {
			List<Monster>	aliveMonsters	= new List<Monster>();
			foreach(var m in currentMonsters) {
				if(m.Alive) {
					aliveMonsters.Add(m);
				}
			}
			return (aliveMonsters.Count > 0 ? aliveMonsters[Random.Range(0, aliveMonsters.Count)] : GetRandomMonster());
		}
	}

	/// <summary>
	/// Draws an index in [0, maximum) up to 129 times until it finds one unused since the last
	/// reset; if every draw was already used, the last one is returned anyway and not recorded a
	/// second time.
	/// </summary>
	private int GetIndex(MonsterTypes type) {
		int	maximumOfRetries	= 128;
		int	maxMonsterIndex		= AssetController.Instance.GetMaximumMonsterIndex(type);
		int	index				= 0;
		do {
			index		= Random.Range(0, maxMonsterIndex);
			if(!usedIndices[type].Contains(index)) {
				break;
			}
		} while(maximumOfRetries-- > 0);
		if(!usedIndices[type].Contains(index)) {
			usedIndices[type].Add(index);
		}
		return index;
    }

	/// <summary>
	/// Splits the amount across monster types by each resistance's weight for the current level,
	/// rounding each share, and lowers the amount to the rounded total; amount 5 with weights 0.5
	/// and 0.5 gives round(2.5) = 2 each (Mathf.Round returns the even neighbour at .5), so only 4
	/// monsters come back.
	/// </summary>
	private List<MonsterData> GetDistribution(int amount) {
		Dictionary<MonsterTypes, int>	amountPerMonster	= new Dictionary<MonsterTypes, int>();
		int		amountTotal	= 0;
		int		typeAmount	= 0;
		foreach(var resistance in FightController.Instance.DataFight.EnemyResistances) {
			typeAmount		= (int)Mathf.Round(amount * resistance.GetWeight(FightController.Instance.LevelCurrent));
			amountPerMonster.Add(GetAssociatedMonster(resistance.Channel), typeAmount);
			amountTotal	+= typeAmount;
		}
		amount	= Mathf.Min(amount, amountTotal);
		List<MonsterData>				monsters			= new List<MonsterData>();

		List<MonsterData>				allUnlocked			= DataMonsterCollection.Instance.GetAvailableMonsters(FightController.Instance.LevelCurrent);
		List<MonsterData>				copyOfUnlocked		= DataMonsterCollection.Instance.GetAvailableMonsters(FightController.Instance.LevelCurrent);
		// Types are visited in turn; each draw prefers copyOfUnlocked, falls back to allUnlocked,
		// and is kept only if a roll passes the monster's SpawnPropability, otherwise the same
		// slot is drawn again until the amount reaches zero.
		while(amount > 0) {
			foreach(var kvp in amountPerMonster) {
				for(int countOfThisKvp = 0;
						countOfThisKvp < kvp.Value;
						countOfThisKvp++) {
					if(amount > 0) {
						MonsterData		monster			= DataMonsterCollection.GetRandom(copyOfUnlocked, kvp.Key);
						if(monster == null) {
							monster			= DataMonsterCollection.GetRandom(allUnlocked, kvp.Key);
						}
						float	randomProba		= Random.Range(0.0f, 1.0f);

						if(randomProba <= monster.SpawnPropability(allUnlocked)) {
							monsters.Add(monster);
							amount--;
							if(amount == 0) {
								return monsters;
							}
						} else {
							countOfThisKvp--;
						}
					}
				}
			}
		}
		return monsters;
	}

	/// <summary>
	/// A channel without an entry in the map throws from the dictionary indexer.
	/// </summary>
	public static MonsterTypes GetAssociatedMonster(Entity.DamageChannel damageChannel) {
		return channelMonsterAssociation[damageChannel];
	}
}
