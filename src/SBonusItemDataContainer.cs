/*
 * Owns the player's bonus items, split into an active list and a stacked list with upgradable
 * capacities, plus a Temporary slot for an item that fits in neither. Initialize must run first:
 * it initializes the schema and modifier containers, creates both lists, rebuilds items from IDs
 * saved in PlayerPrefs, and hooks the resource clickers to OnActiveChanged. New items come from
 * GenerateRandom or GenerateAndAdd and are placed by AddItem; they can later be moved, swapped or
 * removed. Each list change raises OnActiveChanged or OnStackChanged and rewrites the saved ID
 * lists and capacities through Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CraftClicker.Bonus;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.Purchasing;

public class SBonusItemDataContainer : IInitializable
{
	/// <summary>
	/// Slots added to MaximumStack by each UpgradeStack call.
	/// </summary>
	private const int stackUpgradeAmount = 3;
	public const int MaximumActiveAllowed = 9;
	public const int InitialMaximumStackSize = 9;

	private static SBonusItemDataContainer instance;
	/// <summary>
	/// Every registered item, whether active or stacked; Temporary is not part of it.
	/// </summary>
	private readonly List<BonusItemData> items = new List<BonusItemData> ();

	public delegate void ChangedDelegate ();

	public ChangedDelegate OnActiveChanged;
	public ChangedDelegate OnStackChanged;

	private SBonusItemDataContainer ()
	{
	}

	public static SBonusItemDataContainer Instance {
		get {
			if (instance == null) {
				instance = new SBonusItemDataContainer ();
			}
			return instance;
		}
	}

	public bool IsInitialized { get; set; }

	public List<BonusItemData> ActiveItems { get; private set; }

	public int MaximumActive { get; private set; }

	public bool IsActiveFull { get { return ActiveItems.Count >= MaximumActive; } }

	public bool IsActiveAtMaximumSize { get { return MaximumActive >= MaximumActiveAllowed; } }

	public List<BonusItemData> StackedItems { get; private set; }

	public int MaximumStack { get; private set; }

	public bool IsStackFull { get { return StackedItems.Count >= MaximumStack; } }

	public BonusItemData Temporary { get; private set; }

	public List<BonusItemData> MergeItems { get; private set; }

	/// <summary>
	/// Level is a page index, which SItemSchemaContainer maps to a rank pool; the item's
	/// constructor saves it to PlayerPrefs before it is placed.
	/// </summary>
	public BonusItemData GenerateAndAdd (MonsterTypes type, int level)
	{
		ItemSchema schema = SItemSchemaContainer.Instance.Get ((int)type, level);
		
		return AddItem (new BonusItemData (schema));
	}

	public BonusItemData GenerateAndAdd (MonsterTypes type, Ranks rank)
	{
		ItemSchema schema = SItemSchemaContainer.Instance.Get ((int)type, rank);
		return AddItem (new BonusItemData (schema));
	}

	/// <summary>
	/// Active slots fill first, then the stack. When both are full the item is only parked in
	/// Temporary, replacing any earlier one, and is not registered.
	/// </summary>
	public BonusItemData AddItem (BonusItemData item)
	{
		if (IsActiveFull && IsStackFull) {
			Temporary = item;
		} else {
			Add (item);
			
			if (!IsActiveFull) {
				AddToActive (item);
			} else {
				AddToStacked (item);
			}
		}
		return item;
	}

	public void ThrowAway ()
	{
		Temporary = null;
	}

	#region Generate Random

	/// <summary>
	/// Without weights, a page from 0 to 15 is drawn. With weights {60, 30, 10}, a roll of 75
	/// passes 60 and stops at 90, so the second entry wins and rank value 2 is requested; entry i
	/// maps to 1 &lt;&lt; i. If the weights sum to 0, no entry wins and the item stays null.
	/// </summary>
	public BonusItemData GenerateRandom (int[] rankWeights = null)
	{
		var types = System.Enum.GetValues (typeof(MonsterTypes)) as MonsterTypes[];

		MonsterTypes type = types [UnityEngine.Random.Range (0, types.Length)];
		BonusItemData item = null;
		int page = -1;

		if (rankWeights == null) {
			page = UnityEngine.Random.Range (0, 16);
			item = GenerateAndAdd (type, page);
		} else {
			int totalWeight = 0;

			for (int i = 0; i < rankWeights.Length; i++) {
				totalWeight += rankWeights [i];
			}

			int randomWeight = UnityEngine.Random.Range (0, totalWeight);
			int accumulated = 0;
			int rankPos = 1;
			for (int i = 0; i < rankWeights.Length; i++) {
				accumulated += rankWeights [i];
				if (randomWeight < accumulated) {
					item = GenerateAndAdd (type, (Ranks)rankPos);
					break;
				}
				rankPos <<= 1;
			}
		}

		if (item != null) {
			Debug.Log ("Type = " + type + " = (" + (int)type + "), Page = " + page + ", Generated Item's Rank = " + Convert.ToString ((int)item.Rank, 2).PadLeft (5, '0'));
		}

		// Runs even when no item was generated.
		BuildingUnlockController.Instance.ItemCollected ();
		if (UIScreenItems.Instance != null) {
			UIScreenItems.Instance.InitializeContainers ();
		}

		return item;
	}

	#endregion
	#region Containers

	/// <summary>
	/// Hooks OnDelete so that deleting an item also removes it here.
	/// </summary>
	public void Add (BonusItemData item)
	{
		if (item != null && !items.Contains (item)) {
			items.Add (item);
			item.OnDelete += Remove;
		}
	}

	/// <summary>
	/// Null is ignored; a full list or a duplicate throws. Sets IsActive, which MoveItem and
	/// SwapItems read to decide where an item belongs.
	/// </summary>
	public void AddToActive (BonusItemData item)
	{
		if (item != null && !ActiveItems.Contains (item)) {
			if (!IsActiveFull) {
				item.IsActive = true;

				ActiveItems.Add (item);
				if (OnActiveChanged != null) {
					OnActiveChanged ();
				}
			
				Save ();
			} else {
				throw new Exception ("Active is full! " + item);
			}
		} else if (item != null) {
			throw new Exception ("Item is already active! " + item);
		}
	}
	
	public void AddToStacked (BonusItemData item)
	{
		if (item != null && !StackedItems.Contains (item)) {
			if (!IsStackFull) {
				StackedItems.Add (item);
				if (OnStackChanged != null) {
					OnStackChanged ();
				}
			
				Save ();
			} else {
				throw new Exception ("Stack is full!");
			}
		} else if (item != null) {
			throw new Exception ("Item is already stacked! " + item);
		}
	}

	/// <summary>
	/// Takes the item out of whichever list holds it; Destroy then deletes its PlayerPrefs entry
	/// before the ID lists are saved.
	/// </summary>
	public void Remove (BonusItemData item)
	{
		if (item != null && items.Contains (item)) {
			items.Remove (item);
			if (ActiveItems.Contains (item)) {
				RemoveFromActive (item);
			}
			if (StackedItems.Contains (item)) {
				RemoveFromStacked (item);
			}
			item.Destroy ();

			Save ();
		}
	}

	public void RemoveFromActive (BonusItemData item)
	{
		if (item != null && ActiveItems.Contains (item)) {
			item.IsActive = false;
			
			ActiveItems.Remove (item);
			if (OnActiveChanged != null) {
				OnActiveChanged ();
			}
			
			Save ();
		} else if (item != null) {
			throw new Exception ("Item is not active! " + item);
		}
	}
	
	public void RemoveFromStacked (BonusItemData item)
	{
		if (item != null && StackedItems.Contains (item)) {
			StackedItems.Remove (item);
			if (OnStackChanged != null) {
				OnStackChanged ();
			}
			
			Save ();
		} else if (item != null) {
			throw new Exception ("Item is not stacked! " + item);
		}
	}

	#endregion
	#region Utility

	/// <summary>
	/// Moves only when IsActive disagrees with the list holding the item, so callers flip IsActive
	/// first; an item in neither list is simply added according to its flag. Always raises
	/// OnActiveChanged, even for moves into the stack.
	/// </summary>
	public void MoveItem (BonusItemData item)
	{
		if (ActiveItems.Contains (item)) {
			if (item.IsActive) {
				return;
			}
			ActiveItems.Remove (item);
		} else if (StackedItems.Contains (item)) {
			if (!item.IsActive) {
				return;
			}
			StackedItems.Remove (item);
		}
		
		AddToAppropriateStack (item);
		if (OnActiveChanged != null) {
			OnActiveChanged ();
		}
		
		Save ();
	}
	
	/// <summary>
	/// Both items leave their lists before their flags swap, so each re-add finds the room freed by
	/// the other.
	/// </summary>
	public void SwapItems (BonusItemData itemA, BonusItemData itemB)
	{
		(itemA.IsActive ? ActiveItems : StackedItems).Remove (itemA);
		(itemB.IsActive ? ActiveItems : StackedItems).Remove (itemB);
		
		bool bActive = itemB.IsActive;
		itemB.IsActive = itemA.IsActive;
		itemA.IsActive = bActive;
		
		AddToAppropriateStack (itemA);
		AddToAppropriateStack (itemB);
		
		if (OnActiveChanged != null) {
			OnActiveChanged ();
		}
		
		Save ();
	}
	
	private void AddToAppropriateStack (BonusItemData item)
	{
		if (item.IsActive) {
			AddToActive (item);
		} else {
			AddToStacked (item);
		}
	}

	/// <summary>
	/// Grows only while MaximumActive is below MaximumActiveAllowed; the check uses the value
	/// before amount is added.
	/// </summary>
	public void UpgradeActive (int amount)
	{
		if (!IsActiveAtMaximumSize) {
			MaximumActive += amount;
			if (OnActiveChanged != null) {
				OnActiveChanged ();
			}
			
			Save ();
		}
	}

	public void UpgradeStack ()
	{
		MaximumStack += stackUpgradeAmount;
		if (OnStackChanged != null) {
			OnStackChanged ();
		}
		
		Save ();
	}

	/// <summary>
	/// Indices below the formula's switch index cost Gold and the rest cost Gems; with a switch
	/// index of 3, index 2 costs Gold and index 3 costs Gems.
	/// </summary>
	public static Price GetActiveUpgradePrice (int index)
	{
		IFormulaEvaluatorModule module = ModuleManager.GetModule<IFormulaEvaluatorModule> ();
		
		double priceItemActive = module.Evaluate ("PriceItemStorageUpgradeActive(" + index + ")");
		int switchIndex = (int)module.Evaluate ("priceItemStorageUpgradeActiveCurrencySwitchIndex");
		
		GameCurrencies currency = (index < switchIndex) ? GameCurrencies.Gold : GameCurrencies.Gems;
		
		return new Price (priceItemActive, currency);
	}
	
	/// <summary>
	/// Stack upgrades are always priced in the Premium currency.
	/// </summary>
	public static Price GetStackedUpgradePrice (int index)
	{
		IFormulaEvaluatorModule module = ModuleManager.GetModule<IFormulaEvaluatorModule> ();
		
		double priceItemStack = module.Evaluate ("PriceItemStorageUpgradeInactive(" + index + ")");
		
		return new Price (priceItemStack, GameCurrencies.Premium);
	}

	#endregion
	#region Save & Load

	public void Initialize ()
	{
		if (!IsInitialized) {
			try {
				SItemSchemaContainer.Instance.Initialize ();
				SModifierContainer.Instance.Initialize ();
			
				if (SItemSchemaContainer.Instance.IsInitialized && SModifierContainer.Instance.IsInitialized) {
					// Defaults of 3 active and 9 stacked slots apply when nothing was saved.
					MaximumActive = PlayerPrefs.GetInt ("BonusMaximumActive", 3);
					MaximumStack = PlayerPrefs.GetInt ("BonusMaximumStacked", InitialMaximumStackSize);

					ActiveItems = new List<BonusItemData> ();
					StackedItems = new List<BonusItemData> ();

					string idsRaw = PlayerPrefs.GetString ("BonusItemsActive", string.Empty);
					BonusItemData data;
					string[] ids;
					if (idsRaw != string.Empty) {
						ids = idsRaw.Split (';');
						foreach (string id in ids) {
							// Each ID is loaded from its own PlayerPrefs entry; a missing entry
							// throws, and the exception is logged with IsInitialized left false.
							data = new BonusItemData (int.Parse (id));
							Add (data);
							AddToActive (data);
						}
					}

					idsRaw = PlayerPrefs.GetString ("BonusItemsStacked", string.Empty);
					if (idsRaw != string.Empty) {
						ids = idsRaw.Split (';');
						foreach (string id in ids) {
							data = new BonusItemData (int.Parse (id));
							Add (data);
							AddToStacked (data);
						}
					}

					ClickerController controller = ClickerController.Instance;
					OnActiveChanged += controller.GetResourceClicker (GameCurrencies.Gold).RefreshValues;
					OnActiveChanged += controller.GetResourceClicker (GameCurrencies.Stone).RefreshValues;
					OnActiveChanged += controller.GetResourceClicker (GameCurrencies.Wood).RefreshValues;
					OnActiveChanged += controller.GetResourceClicker (GameCurrencies.Gems).RefreshValues;

					// Set last, so the Save calls made by AddToActive and AddToStacked while the
					// lists are rebuilt are skipped.
					IsInitialized = true;
				}
			} catch (Exception ex) {
				IsInitialized = false;
				Debug.Log (ex);
			}
		}
	}

	/// <summary>
	/// Writes the ID lists joined by ';', the format Initialize splits.
	/// </summary>
	private void Save ()
	{
		if (IsInitialized) {
			PlayerPrefs.SetString ("BonusItemsActive", string.Join (";", ActiveItems.Select (v => v.ID.ToString ()).ToArray ()));
			PlayerPrefs.SetString ("BonusItemsStacked", string.Join (";", StackedItems.Select (v => v.ID.ToString ()).ToArray ()));

			PlayerPrefs.SetInt ("BonusMaximumActive", MaximumActive);
			PlayerPrefs.SetInt ("BonusMaximumStacked", MaximumStack);
		}
	}
	
	#endregion
	#region Utility

	/// <summary>
	/// Inverts triangular numbers: page 0 gives 1, page 3 gives (1+5)/2 = 3, and page 6 gives
	/// (1+7)/2 = 4.
	/// </summary>
	private static int CalculateDropLevel (int page)
	{
		return (int)Math.Floor ((1 + Math.Sqrt (8 * page + 1)) / 2f);
	}

	#endregion
}
