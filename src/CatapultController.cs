/*
 * Lazily created singleton that finds the left and right catapults under the City's fight VFX
 * panel, stores two trigger bounds from the City, and then fires the catapults one after the other
 * on fight ticks. Initialize must get through every lookup before anything fires, because only its
 * last steps pick the first catapult, give both catapults this controller as Parent and subscribe
 * Tick to FightController.OnTick.
 */
using UnityEngine;

public class CatapultController : IInitializable {
	private CatapultController() {}
	private static CatapultController unique = null;
	public static CatapultController Instance {
		get {
			if(unique == null) { unique = new CatapultController();}
			return unique;
		}
	}

	public RectTransform	CastleBounds 		{get; private set;}
	public RectTransform	ExplosionBounds 	{get; private set;}
	public bool				IsInitialized		{get; set;}
	public Catapult 		LeftCatapult		{get; private set;}
	public Catapult 		RightCatapult		{get; private set;}
	private Catapult 		ToTrigger						= null;
	private float 			shootTimer 						= 0;
	public float 			RocksPerSecond 					= 2;


	/// <summary>
	/// Any missing object returns early with IsInitialized still false, so a later call repeats the
	/// whole lookup; the tick handler is added only at the very end, so these retries never
	/// subscribe twice. Exceptions are logged, not rethrown.
	/// </summary>
	public void Initialize() {
		if(!IsInitialized) {
			try {
				var city = GameObject.Find("City");
				if(city == null) {
					return;
				}
				var parent = GameUtility.GetChild(city.transform, "panel_FightVFX");
				if(parent == null) { return;}
				var catapults			= parent.GetComponentsInChildren<Catapult>(true);
				// Catapults are sorted by their Left flag; if several sit on one side, the last
				// one found is kept.
				foreach(var catapult in catapults) {
					if(catapult.Left) {
						LeftCatapult	= catapult;
					} else {
						RightCatapult	= catapult;
					}
				}
				if(LeftCatapult == null || RightCatapult == null) {
					Debug.Log("Unable to find catapults! [" + (LeftCatapult == null ? "Left, " : string.Empty) + (RightCatapult == null ? "Right" : string.Empty) + "]");
					return;
				}

				var explosionBounds = GameUtility.GetChild(city.transform, "bounds_ExplosionTrigger");
				if(explosionBounds != null) {
					ExplosionBounds = explosionBounds.transform as RectTransform;
				} else {
					return;
				}

				var castleBounds = GameUtility.GetChild(city.transform, "bounds_DestroyTrigger");
				if(castleBounds != null) {
					CastleBounds = castleBounds.transform as RectTransform;
				} else {
					return;
				}

				// The first shot goes to either side with equal chance; Tick alternates from
				// there.
				ToTrigger = (Random.Range(0.0f, 1.0f) <= 0.5f ? LeftCatapult : RightCatapult);
				LeftCatapult.Parent	= this;
				RightCatapult.Parent	= this;
				FightController.Instance.OnTick += Tick;
				IsInitialized = true;
			} catch(System.Exception exception) {
				Debug.Log(exception);
			}
		}
	}

	public void ActivateCatapults(bool active) {
		if(LeftCatapult != null) {
			LeftCatapult.gameObject.SetActive(active);
		}
		if(RightCatapult != null) {
			RightCatapult.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// The interval is added to the timer instead of replacing it, so overshoot carries over: at 2
	/// rocks per second and a 0.6 s tick, the timer goes 0 to -0.6, fires, and becomes -0.1, firing
	/// again next tick. At most one shot fires per tick.
	/// </summary>
	private void Tick(float deltaTime) {
		shootTimer -= deltaTime;
		if(shootTimer <= 0) {
			ToTrigger.Shoot();
			ToTrigger = (ToTrigger == LeftCatapult ? RightCatapult : LeftCatapult);
			shootTimer += (1.0f / RocksPerSecond);
		}
	}

	/// <summary>
	/// Same coin flip as the first-shot choice; before Initialize has found the catapults this
	/// returns null.
	/// </summary>
	public Catapult GetRandomCatapult() {
		return Random.Range(0.0f, 1.0f) <= 0.5f ? LeftCatapult : RightCatapult;
	}
}
