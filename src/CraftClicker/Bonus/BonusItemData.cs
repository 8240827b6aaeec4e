/*
 * Represents one bonus item: a schema, a level and three modifier slots, with AvailableModifiers
 * exposing the first one to three slots depending on level. An item is built in one of four ways:
 * loaded by ID from PlayerPrefs, parsed from a given save string, rolled fresh from a schema, or
 * combined from two parents. A static counter shared by all instances hands out IDs. The
 * 'identifier;level;mod1;mod2;mod3' string written by GetSaveEntry is the format both loading
 * paths split. Schemas and modifiers are looked up by name in SItemSchemaContainer and
 * SModifierContainer, so both must be initialized before any constructor runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvario.Modules.System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CraftClicker.Bonus
{
	public class BonusItemData
	{
		/// <summary>
		/// Levels at which the second and third modifier slots open; UpdateAvailableModifiers reads
		/// them.
		/// </summary>
		public const int UNLOCK_STAGE_SECOND = 4;
		public const int UNLOCK_STAGE_THIRD = 7;
		
		/// <summary>
		/// Next-ID source shared by every instance; loading ID 5 with the counter at 0 sets it to
		/// 6, so the next newly created item gets 7.
		/// </summary>
		private static int idCounter = 0;
	
		public delegate void ItemDelegate (BonusItemData trigger);
	
		public ItemDelegate OnMerge;
		public ItemDelegate OnDelete;
		public ItemDelegate OnChanged;
	
		/// <summary>
		/// Holds its own copy of the given ints; Entries returns a new array on every call.
		/// </summary>
		private class Pool
		{
			private readonly List<int> values = new List<int> ();
		
			public Pool (params int[] values)
			{
				this.values.Capacity = values.Length;
			
				foreach (int value in values) {
					this.values.Add (value);
				}
			}
		
			public int[] Entries { get { return values.ToArray (); } }
		}
	
		private ItemSchema schema;
		/// <summary>
		/// Three slots, matching the three pools of an ItemSchema and the three modifier fields of
		/// a save entry.
		/// </summary>
		private Modifier[] modifiers = new Modifier[3];
		private int level;

		private Sprite icon;

		public int ID { get; private set; }

		public string Name { get { return schema.Identifier; } }

		public int Type { get { return schema.Type; } }

		public Ranks Rank { get { return schema.Rank; } }

		public int Level { get { return level; } }

		public Modifier[] AvailableModifiers;

		public Modifier[] Modifiers { get { return modifiers; } }
	
		/// <summary>
		/// Loaded lazily from Resources using the monster type name and the schema's PictureID,
		/// then cached; a failed load leaves it null, so the next access tries again.
		/// </summary>
		public Sprite Icon {
			get {
				if (icon == null) {
					string path = "Art/BonusItems/bonusItem" + GetMonsterType (Type) + schema.PictureID;
				
					icon = Resources.Load<Sprite> (path);
				}
				return icon;
			}
		}
	
		public bool IsActive;
	
		/// <summary>
		/// Restores a saved item through Load, which throws BonusItemException if no entry exists
		/// for this ID.
		/// </summary>
		public BonusItemData (int id)
		{
			ID = id;
			idCounter = Math.Max (id, idCounter) + 1;
		
			Load ();
		}

		/// <summary>
		/// Parses the given save string instead of reading PlayerPrefs; it needs at least five
		/// ';'-separated fields.
		/// </summary>
		public BonusItemData (int id, string saveEntry) {
			ID = id;
			idCounter = Math.Max (id, idCounter) + 1;
		
			string[] entries = saveEntry.Split (';');
		
			schema = SItemSchemaContainer.Instance.Get (entries [0]);
			level = int.Parse (entries [1]);
			modifiers [0] = SModifierContainer.Instance.Get (entries [2]);
			modifiers [1] = SModifierContainer.Instance.Get (entries [3]);
			modifiers [2] = SModifierContainer.Instance.Get (entries [4]);
		
			UpdateAvailableModifiers ();
		}

		/// <summary>
		/// Rolls a new item at level 1 and stores it in PlayerPrefs right away.
		/// </summary>
		public BonusItemData (ItemSchema schema)
		{
			ID = ++idCounter;
		
			this.schema = schema;

			// With a bonus chance of 25, rolls 0 to 24 of the 100 possible values succeed, and the
			// schema is swapped for a random one with the same type and rank; a Ranks.Five schema
			// is never swapped.
			var baseChance = ValueMediators.Player.GetItemRankBonusChance(GetMonsterType(Type));
			if (UnityEngine.Random.Range(0, 100) < baseChance && this.Rank != Ranks.Five) {
				this.schema = SItemSchemaContainer.Instance.Get(this.Type, this.Rank);
				Debug.Log ("Picked new item schema! " + this.schema);
			}

			// One modifier per pool of the passed schema, picked at random among modifiers fitting
			// the item's type.
			for (int i = 0; i < schema.Pools.Length; i++) {
				modifiers [i] = SModifierContainer.Instance.PickRandomFromPool (this.schema.Type, schema.Pools [i]);
			}
		
			level = 1;
		
			UpdateAvailableModifiers ();
		
			Save ();
		}

		/// <summary>
		/// Schema is chosen 50/50; with Left or Right the modifiers are copied from that parent.
		/// </summary>
		public BonusItemData (BonusItemData left, BonusItemData right, float preference, int upgradeProbability, UIScreenItems.ModifierChoosingMethod modifierChoosing)
		{
			ID = ++idCounter;
		
			schema = Random.Range (0f, 1f) <= 0.5f ? left.schema : right.schema;
		
			if (modifierChoosing == UIScreenItems.ModifierChoosingMethod.Random) {
				for (int i = 0; i < left.modifiers.Length; i++) {
					modifiers [i] = Random.Range (0f, 1f) > 0.5f ? left.modifiers [i] : right.modifiers [i];
				}
			} else {
				modifiers = (modifierChoosing == UIScreenItems.ModifierChoosingMethod.Left ? left.modifiers : right.modifiers).ToArray ();
			}
		
			// The int overload of Range excludes the upper bound, so only slot 0 or 1 can be
			// upgraded.
			int index = Random.Range (0, 2);
			if (Random.Range (0, 100) < upgradeProbability) {
				int rank = (int)modifiers [index].Rank;
				// Doubles the rank inside its block of 16 and wraps at 32: rank 2 gives 4, rank 8
				// gives 16, and rank 16 stays 16 (start 16, (0*2)%32+16). The result is used as
				// the pool bitmask for a fresh pick.
				int start = (int)(Math.Floor (rank / 16f) * 16);
				rank = (((rank - start) * 2) % (32)) + start;
			
				modifiers [index] = SModifierContainer.Instance.PickRandomFromPool (Type, rank);
			}
		
			// The level follows the left parent only.
			level = left.level + 1;
		
			UpdateAvailableModifiers ();
		}

		public void Merge (BonusItemData other)
		{
		}

		/// <summary>
		/// Two items match when both schema identifier and level are equal; modifiers are not
		/// compared.
		/// </summary>
		public bool Matches (BonusItemData other)
		{
			return Name == other.Name && Level == other.Level;
		}

		#region Save & Load & Utility
	
		public void Load ()
		{
			string entry = PlayerPrefs.GetString ("BonusItem_" + ID, "undefined");
			if (entry != "undefined") {
				string[] entries = entry.Split (';');
			
				schema = SItemSchemaContainer.Instance.Get (entries [0]);
				level = int.Parse (entries [1]);
				modifiers [0] = SModifierContainer.Instance.Get (entries [2]);
				modifiers [1] = SModifierContainer.Instance.Get (entries [3]);
				modifiers [2] = SModifierContainer.Instance.Get (entries [4]);
			
				UpdateAvailableModifiers ();
			} else {
				throw new BonusItemException ("Unable to load BonusItemData for ID = " + ID);
			}
		}

		public void Save ()
		{
			PlayerPrefs.SetString ("BonusItem_" + ID, GetSaveEntry ());
		}

		/// <summary>
		/// Writes one field per modifier slot; the loaders read modifiers at fixed indices 2 to 4,
		/// so this relies on the array holding three entries.
		/// </summary>
		public string GetSaveEntry ()
		{
			var entries = new List<string> { Name, Level.ToString () };
			for (int i = 0; i < modifiers.Length; i++) {
				entries.Add (modifiers [i].Name);
			}
			return string.Join (";", entries.ToArray ());
		}

		/// <summary>
		/// After this call only ID stays meaningful; any member that reads the schema or the
		/// modifiers will fail.
		/// </summary>
		public void Destroy ()
		{
			for (int i = 0; i < modifiers.Length; i++) {
				modifiers [i] = null;
			}
			modifiers = null;
			schema = null;

			PlayerPrefs.DeleteKey ("BonusItem_" + ID);
		}

		public override string ToString ()
		{
			return "[" + this.GetType ().Name + "] Schema = " + schema.Identifier + ", Modifiers = {" + string.Join (", ", modifiers.Select (m => m.Name).ToArray ()) + "}";
		}
	
		/// <summary>
		/// Linear search over the enum values; throws BonusItemException when no member has this
		/// number.
		/// </summary>
		public static MonsterTypes GetMonsterType (int itemType)
		{
			foreach (MonsterTypes type in Enum.GetValues(typeof(MonsterTypes))) {
				if ((int)type == itemType) {
					return type;
				}
			}

			throw new BonusItemException ("Unable to find a " + typeof(MonsterTypes).Name + " for itemType = " + itemType);
		}
	
		#endregion

		/// <summary>
		/// Levels 1 to 3 give one slot, 4 to 6 give two, and 7 and above give three, so level 5
		/// exposes modifiers[0] and modifiers[1]. Must run after every change to level or
		/// modifiers.
		/// </summary>
		private void UpdateAvailableModifiers ()
		{
			if (level >= UNLOCK_STAGE_THIRD) {
				AvailableModifiers = new Modifier[3];
			} else if (level >= UNLOCK_STAGE_SECOND) {
				AvailableModifiers = new Modifier[2];
			} else {
				AvailableModifiers = new Modifier[1];
			}
		
			for (int i = 0; i < AvailableModifiers.Length; i++) {
				AvailableModifiers [i] = modifiers [i];
			}
		}
	}
}
