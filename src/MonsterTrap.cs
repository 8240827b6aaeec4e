/*
 * Trap overlay spawned under a monster during a catch, showing trap art and a copy of the
 * monster's icon. UpdateContent sets the sprites, SwitchMonster replaces the monster's own icon
 * with the copy, ApplyCatchProbability switches to failure art when HasWorked is false, and OnEnd
 * reports back to the monster before destroying the trap. Sprites are loaded from Resources once
 * per key and kept in a static cache shared by every trap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterTrap : MonoBehaviour {
	private static readonly Dictionary<string, Sprite>	sprites	= new Dictionary<string, Sprite>();
	private Monster		monster;

	public Image TrapBackground;
	public Image TrapForeground;
	public Image MonsterIcon;

	public bool		HasWorked		{get; set;}
	public int		TrapIndex		{get; set;}

	public void UpdateContent(int trapIndex, Monster monster) {
		this.monster			= monster;
		TrapBackground.sprite	= GetTrapBackground(trapIndex, false);
		TrapForeground.sprite	= GetTrapForeground(trapIndex, false);
		MonsterIcon.sprite		= this.monster.Icon.sprite;
	}

	public void SwitchMonster() {
		monster.Icon.gameObject.SetActive(false);
		MonsterIcon.gameObject.SetActive(true);
	}

	public void ApplyCatchProbability() {
		TrapForeground.sprite	= GetTrapForeground(TrapIndex, !HasWorked);
		TrapBackground.sprite	= GetTrapBackground(TrapIndex, !HasWorked);
	}

	/// <summary>
	/// The monster's catch-end handling runs before this trap object is destroyed.
	/// </summary>
	public void OnEnd() {
		monster.OnCatchAnimationEnd();
		Destroy(gameObject);
	}

	/// <summary>
	/// Trap index 3 never uses failure art: the flag is forced false, so it shares the normal cache
	/// key. Index 2 with failure loads "Art/Traps/Assets/trap_2_FailForeground" under the key
	/// "fg_2_True".
	/// </summary>
	private static Sprite GetTrapForeground(int index, bool failed) {
		if(index == 3) {
			failed	= false;
		}
		Sprite s;
		string key = "fg_" + index + "_" + failed;
		// A null load result is cached as well, so a missing sprite is not loaded again.
		if(!sprites.TryGetValue(key, out s)) {
			string	sprite = "Art/Traps/Assets/trap_" + index + "_" + (failed ? "Fail" : string.Empty) + "Foreground";
			s = Resources.Load<Sprite>(sprite);
			sprites.Add(key, s);
		}
		return s;
	}
	private static Sprite GetTrapBackground(int index, bool failed) {
		if(index == 3) {
			failed	= false;
		}
		Sprite s;
		string key = "bg_" + index + "_" + failed;
		if(!sprites.TryGetValue(key, out s)) {
			string	sprite = "Art/Traps/Assets/trap_" + index + "_" + (failed ? "Fail" : string.Empty) + "Background";
			s = Resources.Load<Sprite>(sprite);
			sprites.Add(key, s);
		}
		return s;
	}
}
