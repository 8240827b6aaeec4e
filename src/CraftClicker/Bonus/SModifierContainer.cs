using System;
using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine;

namespace CraftClicker.Bonus
{
	/// <summary>
	/// Lazy singleton holding the parsed modifier sheet; call SetRaw before Initialize or
	/// Initialize does nothing.
	/// </summary>
	internal class SModifierContainer : IInitializable
	{
		// -- members

		//singleton
		private static SModifierContainer unique;
		private string raw = string.Empty;
		private CSVSheet csv;
		private bool canBeInitialized;
		//general
		private readonly Ranks[] ranks = Enum.GetValues(typeof(Ranks)) as Ranks[];
		private Dictionary<string, Modifier> modifiers = new Dictionary<string, Modifier>();
		private Dictionary<Ranks, List<Modifier>> rankMap = new Dictionary<Ranks, List<Modifier>>();
		/// <summary>
		/// Shift binds looser than addition, so this is 1 &lt;&lt; (rankCount + 1); with 5 ranks
		/// that is 64.
		/// </summary>
		private readonly int maxPool = 1 << Enum.GetValues(typeof(Ranks)).Length + 1;
		/// <summary>
		/// Never assigned, so it stays 0 and pool must be at least 1.
		/// </summary>
		private readonly int minPool;

		// -- properties

		public static SModifierContainer Instance
		{
			get
			{
				if (unique == null)
				{
					unique = new SModifierContainer();
				}

				return unique;
			}
		}

		// -- methods

		/// <summary>
		/// Sets the content of all modifiers.
		/// </summary>
		/// <param name="content"></param>
		public void SetRaw(string content)
		{
			raw = content;
			canBeInitialized = true;
		}

		/// <summary>
		/// Picks a random modifier from the given pool and a type.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="pool"></param>
		/// <returns></returns>
		public Modifier PickRandomFromPool(int type, int pool)
		{
			// Only types 1 to 8 are accepted; 0 and 9 or more throw.
			if (0 >= type || type >= 9 )
			{
				throw new ModifierException("Invalid type! " + type);
			}

			// Pool is a bit mask of Ranks flags, so 0 selects nothing and is rejected.
			if (minPool >= pool || pool >= maxPool)
			{
				throw new ModifierException("Invalid pool! " + pool);
			}

			//filter pool
			List<Modifier> filtered = new List<Modifier>();
			foreach (Ranks r in ranks)
			{
				//check if rank is part of pool
				if((r & (Ranks) pool) != 0)
				{
					// Throws KeyNotFoundException if a rank in the pool has no modifiers in the
					// sheet, because rankMap only gets keys for ranks that occur.
					foreach (Modifier m in rankMap[r])
					{
						if (m.MatchesType(type))
						{
							filtered.Add(m);
						}
					}
				}
			}

			// A pool whose ranks hold no modifier of this type ends here rather than indexing an
			// empty list.
			if (filtered.Count == 0)
			{
				throw new RankException("No modifiers in pool matching the type! Pool = " + pool + ", Type = " + type);
			}

			//pick random by chance
			return filtered[UnityEngine.Random.Range(0, filtered.Count)];
		}

		public Modifier Get(string name)
		{
			// Unknown names throw instead of returning null.
			if(modifiers.ContainsKey(name))
			{
				return modifiers[name];
			}

			throw new Exception("Unable to find modifier for name = " + name);
		}

		public void Initialize()
		{
			// Runs at most once after success; a failed parse is only logged, so a later call can
			// retry with the same raw text.
			if (IsInitialized == false && canBeInitialized)
			{
				try
				{
					// The parsed sheet is kept, so a retry after an exception skips reparsing.
					if (csv == null)
					{
						//parse the lines
						csv = new CSVSheet(false, raw, ';', '\n');
					}

					//extract the modifiers
					for (int i = 0; i < csv.Rows; ++i)
					{
						string name = csv.GetString("name", i);
						int rank = csv.GetInt("rank", i);
						// Duplicate names keep the first row, and rows with rank 0 are skipped
						// entirely.
						if (modifiers.ContainsKey(name) == false && rank != 0)
						{
							//new modifier
							modifiers.Add(name,
								new Modifier(
								name,
								rank,
								csv.GetInt("type", i),
								csv.GetBool("limited", i),
								(float) csv.GetDouble("baseValue", i),
								(float) csv.GetDouble("stepValue", i),
								csv.GetBool("isReduction", i),
								csv.GetString("unit", i)));
						}
					}

					//create map
					foreach (Modifier m in modifiers.Values)
					{
						if (rankMap.ContainsKey(m.Rank) == false)
						{
							//add key
							rankMap.Add(m.Rank, new List<Modifier>());
						}

						rankMap[m.Rank].Add(m);
					}

					// Raw text is dropped only after a full success.
					raw = string.Empty;
					IsInitialized = true;
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
		
		private SModifierContainer()
		{

		}

		public bool IsInitialized
		{
			get; set;
		}
	}
}
