/*
 * Spawns the small currency icons that fly across the UI, through one shared instance. Sparcle
 * calls only queue a SparcleInfo, and Update releases that queue in bursts on a random timer.
 * InstantSparcleClamped spawns at once but within two per-second budgets that Update refills. Each
 * spawned item gets the Overlap, Scale and currency icon it needs, and its OnReachedDestination
 * event is wired to the status bar's TriggerAddResource when a progress screen with a parent is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISparcles : MonoBehaviour
{
	public RectTransform SparclePrefab;
	public float SparcleTimerMin = 0.05f;
	public float SparcleTimerMax = 0.15f;
	private int sparcleCount;
	private float sparcleTimer;

	private float clampTimerPPS;
	private float clampTimerPPC;
	private int clampRemainingPPS = 5;
	private int clampRemainingPPC = 10;
	private List<SparcleInfo> info = new List<SparcleInfo>();

	public static readonly Vector2 GoldCoordinates = new Vector2(227f, 598.2f);
	public static UISparcles Instance { get; private set; }
	public UIScreenContentProgress Progress { get; set; }

	private void Awake()
	{
		// Only the first instance registers; a later one destroys just this component, not its
		// GameObject.
		if (UISparcles.Instance == null)
		{
			UISparcles.Instance = this;
		}
		else if (UISparcles.Instance != this)
		{
			Destroy(this);
		}
	}

	private void Update()
	{
		if (sparcleCount > 0)
		{
			sparcleTimer -= Time.deltaTime;
			if (sparcleTimer <= 0f)
			{
				// Each tick releases a tenth of the queue and at least one item, so 35 queued
				// items release 3 and 5 queued items release 1.
				for (int i = 0; i < Mathf.Max(1, sparcleCount / 10); i++)
				{
					GenerateSparcleItem();
				}
				// Adding instead of assigning carries the frame's overshoot into the next wait.
				sparcleTimer += UnityEngine.Random.Range(SparcleTimerMin, SparcleTimerMax);
			}
		}
		clampTimerPPS += Time.deltaTime;
		// Both budgets refill once per second of accumulated frame time, the PPS one to 5 and the
		// PPC one to 10.
		if (clampTimerPPS >= 1f)
		{
			clampRemainingPPS = 5;
			clampTimerPPS -= 1f;
		}
		clampTimerPPC += Time.deltaTime;
		if (clampTimerPPC >= 1f)
		{
			clampRemainingPPC = 10;
			clampTimerPPC -= 1f;
		}
	}

	private void OnDisable()
	{
		sparcleTimer = 0f;
		sparcleCount = 0;
		info.Clear();
	}

	public void InstantSparcleClamped(int times, UIItem trigger, Vector2 src, Vector2 dst, GameCurrencies currency, bool ppc, float randomSourceRange = 0f, float randomDestinationRange = 0f)
	{
		if (ppc)
		{
			// A request beyond the budget is cut to what remains, so with 3 left a request for 5
			// spawns 3 and leaves 0.
			if (clampRemainingPPC - times < 0)
			{
				times = clampRemainingPPC;
			}
			clampRemainingPPC -= times;
		}
		else
		{
			if (clampRemainingPPS - times < 0)
			{
				times = clampRemainingPPS;
			}
			clampRemainingPPS -= times;
		}
		for (int i = 0; i < times; i++)
		{
			InstantSparcle(new SparcleInfo(trigger, src, dst, randomSourceRange, randomDestinationRange, currency));
		}
	}

	public void InstantSparcle(SparcleInfo info)
	{
		RectTransform rectTransform = UnityEngine.Object.Instantiate(SparclePrefab);
		// As the first sibling, a new item draws beneath the items already under this transform.
		rectTransform.SetParent(base.transform);
		rectTransform.SetAsFirstSibling();
		UISparcleItem sparcleItem = rectTransform.GetComponent<UISparcleItem>();
		sparcleItem.Info = info;
		sparcleItem.Scale = Vector3.zero;
		sparcleItem.Icon.sprite = AssetController.Instance.GetCurrency(info.Currency);
		if (Progress != null && Progress.Parent != null)
		{
			sparcleItem.OnReachedDestination += Progress.Parent.Statusbar.TriggerAddResource;
		}
		sparcleItem.Overlap = UnityEngine.Random.Range(1.5f, 2.5f);
	}

	public void Sparcle(UIItem trigger, Vector2 src, Vector2 dst, GameCurrencies currency = GameCurrencies.Default)
	{
		info.Add(new SparcleInfo(trigger, src, dst, currency));
		sparcleCount++;
	}

	public void Sparcle(Vector2 src, Vector2 dst, GameCurrencies currency = GameCurrencies.Default)
	{
		info.Add(new SparcleInfo(null, src, dst, currency));
		sparcleCount++;
	}

	public void Clear()
	{
		// Setting the timer to a full second makes the next Update refill this budget to 5, so the
		// 20 only holds until that frame.
		clampTimerPPS = 1f;
		clampRemainingPPS = 20;
		sparcleCount = 0;
		sparcleTimer = 0f;
		info.Clear();
	}

	private void GenerateSparcleItem()
	{
		if (SparclePrefab != null && info.Count > 0)
		{
			InstantSparcle(info[0]);
			info.RemoveAt(0);
			sparcleCount--;
		}
	}

	public class SparcleInfo
	{
		public UIItem Trigger;
		public Vector2 Source;
		public Vector2 Destination;
		public Vector2 RealSource;
		public Vector2 RealDestination;
		public GameCurrencies Currency;

		public SparcleInfo(UIItem trigger, Vector2 src, Vector2 dst, GameCurrencies currency = GameCurrencies.Default)
		{
			Trigger = trigger;
			Source = src;
			RealSource = src;
			Destination = dst;
			RealDestination = dst;
			Currency = currency;
		}

		/// <summary>
		/// Keeps the exact points in RealSource and RealDestination and shifts Source and
		/// Destination by up to the given range on each axis; a range of 10 lands anywhere in a 20
		/// by 20 square around the point.
		/// </summary>
		public SparcleInfo(UIItem trigger, Vector2 realSource, Vector2 realDestination, float sourceRange, float destinationRange, GameCurrencies currency = GameCurrencies.Default)
		{
			Trigger = trigger;
			RealSource = realSource;
			Source = RealSource;
			Source.x += UnityEngine.Random.Range(-1f, 1f) * sourceRange;
			Source.y += UnityEngine.Random.Range(-1f, 1f) * sourceRange;
			RealDestination = realDestination;
			Destination = RealDestination;
			Destination.x += UnityEngine.Random.Range(-1f, 1f) * destinationRange;
			Destination.y += UnityEngine.Random.Range(-1f, 1f) * destinationRange;
			Currency = currency;
		}

		public override string ToString()
		{
			return string.Format("(Src{0}, Dst{1}, {2})", Source, Destination, Currency);
		}
	}
}
