using System;
using System.Collections.Generic;
using System.Linq;
using CraftClicker.Bonus;
using UnityEngine;

namespace CraftClicker.Bonus
{
	/// <summary>
	/// Modifier catalogue; same SetRaw-then-Initialize rule as the schema container.
	/// </summary>
	public class SModifierContainer
	{
		private static SModifierContainer instance;

		private bool canBeInitialized = false;
		private CSVSheet csv;
		private string raw = string.Empty;
	
		private readonly Dictionary<string, Modifier> idMap = new Dictionary<string, Modifier> ();
		private readonly Dictionary<int, List<Modifier>> typeMap = new Dictionary<int, List<Modifier>> ();

		private SModifierContainer ()
		{
		}

		public static SModifierContainer Instance {
			get {
				if (instance == null) {
					instance = new SModifierContainer ();
				}
				return instance;
			}
		}
	
		public bool IsInitialized { get; private set; }
		
		public int Count { get { return idMap.Count; } }

		public void Initialize ()
		{
			if (!IsInitialized && canBeInitialized) {
				try {
					if (csv == null) {
						csv = new CSVSheet (false, raw);
					}
				
					Modifier modifier;
					string identifier;
					for (int i = 0; i < csv.Rows; i++) {
						identifier = csv.GetString ("identifier", i);
						if (!idMap.ContainsKey (identifier)) {
							modifier = new Modifier (
								identifier,
								csv.GetInt ("rank", i),
								csv.GetInt ("type", i),
								csv.GetBool ("limited", i),
								csv.GetFloat ("baseValue", i),
								csv.GetFloat ("stepValue", i),
								csv.GetBool ("isReduction", i),
								csv.GetString ("unit", i)
							);
							idMap.Add (identifier, modifier);
						}
					}

					foreach (Modifier schema in idMap.Values) {
						if (!typeMap.ContainsKey (schema.Type)) {
							typeMap.Add (schema.Type, new List<Modifier> ());
						}
						typeMap [schema.Type].Add (schema);
					}
				
					IsInitialized = true;
				} catch (Exception e) {
					Debug.Log (e);
				}
			}
		}
	
		public Modifier Get (string name)
		{
			if (idMap.ContainsKey (name)) {
				return idMap [name];
			}
			throw new Exception ("Unable to find " + typeof(Modifier) + " for name = " + name);
		}

		/// <summary>
		/// Here pool must equal the rank exactly, not as a bitmask.
		/// </summary>
		public Modifier PickRandomFromPool (int type, int pool)
		{
			var list = new List<Modifier> ();
		
			foreach (Modifier m in typeMap[type]) {
				if ((int)m.Rank == pool) {
					list.Add (m);
				}
			}
		
			if (list.Count == 0) {
				throw new Exception ("No modifiers fit to the pool = " + pool);
			}
		
			return list [UnityEngine.Random.Range (0, list.Count)];
		}

		public void SetRaw (string content)
		{
			raw = content;
			canBeInitialized = true;
		}
	}
}
