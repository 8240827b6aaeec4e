/*
 * Lazily created singleton that turns raw CSV text into ItemSchema objects and serves lookups by
 * identifier, by type and page, or by type and rank. SetRaw must be called before Initialize.
 * Initialize parses newline-separated rows with ';' fields, keeps the first row for each
 * identifier, then groups the schemas by type. Random lookups pick uniformly among the schemas
 * that fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CraftClicker.Bonus;
using UnityEngine;

namespace CraftClicker.Bonus
{
	public class SItemSchemaContainer
	{
		private static SItemSchemaContainer instance;

		private bool canBeInitialized = false;
		private CSVSheet csv;
		private string raw = string.Empty;
	
		private readonly Dictionary<string, ItemSchema> idMap = new Dictionary<string, ItemSchema> ();
		private readonly Dictionary<int, List<ItemSchema>> typeMap = new Dictionary<int, List<ItemSchema>> ();

		private SItemSchemaContainer ()
		{
		}
	
		public static SItemSchemaContainer Instance {
			get {
				if (instance == null) {
					instance = new SItemSchemaContainer ();
				}
				return instance;
			}
		}

		public bool IsInitialized { get; private set; }
		
		public int Count { get { return idMap.Count; } }

		public void Initialize ()
		{
			// Runs once, and only after SetRaw. Any exception is logged and leaves IsInitialized
			// false, while an already parsed sheet is kept for the next attempt.
			if (!IsInitialized && canBeInitialized) {
				try {
					if (csv == null) {
						csv = new CSVSheet (false, raw, ';', '\n');
					}
				
					ItemSchema item;
					string identifier;
					int[] slots;
					for (int i = 0; i < csv.Rows; i++) {
						identifier = csv.GetString ("identifier", i);
						// Duplicate identifiers are skipped, so the first row wins.
						if (!idMap.ContainsKey (identifier)) {
							slots = new int[3];
							slots [0] = csv.GetInt ("modifierPool1", i);
							slots [1] = csv.GetInt ("modifierPool2", i);
							slots [2] = csv.GetInt ("modifierPool3", i);

							item = new ItemSchema (
								identifier,
								csv.GetInt ("type", i),
								csv.GetInt ("rank", i),
								csv.GetInt ("pictureID", i),
								slots
							);
							idMap.Add (identifier, item);
						}
					}

					foreach (ItemSchema schema in idMap.Values) {
						if (!typeMap.ContainsKey (schema.Type)) {
							typeMap.Add (schema.Type, new List<ItemSchema> ());
						}
						typeMap [schema.Type].Add (schema);
					}
				
					IsInitialized = true;
				} catch (Exception e) {
					Debug.Log (e);
				}
			}
		}
	
		public ItemSchema Get (string name)
		{
			if (idMap.ContainsKey (name)) {
				return idMap [name];
			}
			throw new Exception ("Unable to find " + typeof(ItemSchema) + " for name = " + name);
		}
	
		/// <summary>
		/// The page is mapped to a single rank bit. typeMap has no entry for a type that never
		/// appeared in the CSV, so indexing it throws KeyNotFoundException.
		/// </summary>
		public ItemSchema Get (int type, int page)
		{
			int pool = PageIndexToPool (page, false);
			var list = new List<ItemSchema> ();
		
			foreach (ItemSchema schema in typeMap[type]) {
				if (schema.IsInPool(pool)) {
					list.Add (schema);
				}
			}
		
			if (list.Count == 0) {
				throw new Exception ("No schemas fit to type = " + type + " and level = " + page);
			}
		
			return list [UnityEngine.Random.Range (0, list.Count)];
		}
	
		public ItemSchema Get (int type, Ranks rank)
		{
			var list = new List<ItemSchema> ();
		
			foreach (ItemSchema schema in typeMap[type]) {
				if (schema.Rank == rank) {
					list.Add (schema);
				}
			}
		
			if (list.Count == 0) {
				throw new Exception ("No schemas fit to type = " + type + " and rank = " + rank);
			}
		
			return list [UnityEngine.Random.Range (0, list.Count)];
		}
	
		/// <summary>
		/// Division binds tighter than shift, so pages 0-3 give 1, 4-7 give 2 and 12-15 give 8. The
		/// additive form sums all lower bits instead: page 9 gives 1 + 2 = 3, and pages 0-3 give 0.
		/// </summary>
		private int PageIndexToPool (int page, bool useAdd)
		{
			if (!useAdd) {
				return 1 << page / 4;
			} else {
				int max = page / 4;
				int sum = 0;
				for (int i = 0; i < max; i++) {
					sum += 1 << (i % 32);
				}
				return sum;
			}
		}

		/// <summary>
		/// Stores the CSV text and lets Initialize proceed.
		/// </summary>
		public void SetRaw (string content)
		{
			raw = content;
			canBeInitialized = true;
		}
	}
}
