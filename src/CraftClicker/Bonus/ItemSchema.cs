/*
 * Describes one item template: an identifier, an item type number, a rank and exactly three
 * modifier pool values, built from CSV rows by SItemSchemaContainer. IsInPool matches the rank
 * against pool bitmasks.
 */
using System;
using System.Linq;

namespace CraftClicker.Bonus
{
	public class ItemSchema
	{
		private readonly int[] pools = new int[3];

		public ItemSchema (string identifier, int type, int rank, int pictureId, params int[] slots)
		{
			// Exactly three slots are required; any other count throws ItemSchemaException.
			if (slots.Length != this.pools.Length) {
				throw new ItemSchemaException ("Invalid count of slot definitions! " + identifier + "(" + slots.Length + ")");
			}
		
			Identifier = identifier;
			Type = type;
			Rank = GetRank (rank);
			// Derived from the rank as log2(rank)+1: rank 1 gives 1 and rank 4 gives 3.
			PictureID = (int)Math.Log (rank, 2) + 1;
		
			for (int i = 0; i < this.pools.Length; i++) {
				this.pools [i] = slots [i];
			}
		}

		public string Identifier { get; private set; }

		public int Type { get; private set; }

		public Ranks Rank { get; private set; }

		public int[] Pools { get { return pools; } }
	
		public int PictureID { get; private set; }

		private static Ranks GetRank (int value)
		{
			foreach (Ranks rank in Enum.GetValues(typeof(Ranks))) {
				if ((int)rank == value) {
					return rank;
				}
			}
		
			throw new ItemSchemaException ("Unable to find a rank with value " + value + "!");
		}
	
		/// <summary>
		/// Bitwise test of the rank value against a pool mask: rank 4 is inside pool 6 but not
		/// inside pool 3.
		/// </summary>
		public bool IsInPool (int pool)
		{
			return (((int)this.Rank & pool) != 0);
		}

		private static MonsterTypes GetType (int value)
		{
			foreach (MonsterTypes type in Enum.GetValues(typeof(MonsterTypes))) {
				if ((int)type == value) {
					return type;
				}
			}
		
			throw new ItemSchemaException ("Unable to find a type with value " + value + "!");
		}

		/// <summary>
		/// Compares the lowercased enum name with name exactly as given, so name must already be
		/// lowercase to match.
		/// </summary>
		private static MonsterTypes GetType (string name)
		{
			foreach (MonsterTypes type in Enum.GetValues(typeof(MonsterTypes))) {
				if (type.ToString ().ToLower () == name) {
					return type;
				}
			}
		
			throw new ItemSchemaException ("Unable to find a type with value " + name + "!");
		}

		public override string ToString ()
		{
			return "[" + this.GetType ().Name + "] " +
				string.Format ("Identifier = {0}, Type = {1}, Rank = {2}, Slots = [{3}]", Identifier, Type, Rank, string.Join (", ", pools.Select (v => v.ToString ()).ToArray ()));
		}
	}
}
