/*
 * Fight-screen monster icon that plays scale, hit and confused animations and runs the trap-catch
 * sequence. Its animator stays off until AnimationDelay counts down through GameController game or
 * bullet ticks, and bullet-time events copy the time scale into the animator speed. Catching takes
 * two steps linked by static fields: CatchMe spawns a trap prefab under the monster and marks a
 * catch in progress, and OnCatchAnimationEnd, reached through the trap, finishes it by restoring a
 * failed target or hiding a caught one. While a catch is in progress, CatchMe on any monster
 * returns at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Monster : MonoBehaviour {
	public delegate void CatchEvent(Monster m);
	/// <summary>
	/// Static events shared by all monsters, raised when a catch starts in CatchMe and when it ends
	/// in OnCatchAnimationEnd.
	/// </summary>
	public static CatchEvent OnCatchStart = null;
	public static CatchEvent OnCatchEnd;
	private const float catchTimeMax = 0.5f;
	private bool initialized;

	public GameObject	confusedVFX;
	public GameObject	crosshairVFX;
	public GameObject	crosshairVFXGray;
	public int			TorchesOfGroupMissing;
	public bool			IsTorchLit;
	public Image		crosshairGlow;
	private float		crosshairGlowTimer;

	public Image	Icon;

	public bool		IsElite;

	/// <summary>
	/// True when any direct child's name contains "shadow" in any letter case; deeper descendants
	/// are not checked.
	/// </summary>
	protected bool hasShadow {
		get {
			for(int i = 0; i < transform.childCount; ++i) {
				if(transform.GetChild(i).name.ToLower().Contains("shadow")) {
					return true;
				}
			}
			return false;
		}
	}

	public float	AnimationDelay;

	public bool		Use					{get; private set;}
	public static bool		IsCurrentlyCatching				{get; private set;}
	public MonsterData	Data				{get; private set;}
	public bool		Alive				{get; private set;}

	private void Awake() {
		Initialize();
	}

	/// <summary>
	/// These carry the target and outcome of the catch in progress from CatchMe to
	/// OnCatchAnimationEnd, which acts through triggeredCatch rather than on the instance it is
	/// called on.
	/// </summary>
	private static Monster triggeredCatch = null;
	private static bool triggeredCatchWasASuccess = false;
	/// <summary>
	/// Subscribed to both game and bullet ticks, so the delay counts down in either mode; once it
	/// reaches zero, every later tick enables the animator again.
	/// </summary>
	private void GameTick(float deltaTime) {
		AnimationDelay -= deltaTime;
		if(AnimationDelay <= 0) {
			GetComponent<Animator>().enabled = true;
		}
	}

	/// <summary>
	/// The glow alpha follows (1 + sin(6t)) / 2, which stays between 0 and 1 and repeats about
	/// every 1.05 seconds.
	/// </summary>
	public void Update() {
		crosshairGlowTimer += Time.deltaTime;
		if(crosshairGlow != null) {
			crosshairGlow.color = new Color(1, 1, 1,
				(1.0f + Mathf.Sin(crosshairGlowTimer * 6.0f)) / 2.0f);
		}
	}

	/// <summary>
	/// The initialized flag lets both Awake and SetType call this while the tick handlers are added
	/// only once; OnDestroy removes them.
	/// </summary>
	protected void Initialize() {
		if(!initialized) {
			GameController.Instance.OnGameTick		+= GameTick;
			GameController.Instance.OnBulletTick	+= GameTick;
			initialized								= true;
		}
	}

	/// <summary>
	/// Enable and disable are not paired here: OnDestroy removes these handlers, so re-enabling
	/// takes them off before adding them again.
	/// </summary>
	private void OnEnable() {
		GameController.Instance.OnBulletTimeStart		-= SetAnimatorSpeed;
		GameController.Instance.OnBulletTimeStart		+= SetAnimatorSpeed;
		GameController.Instance.OnBulletTimeEnd			-= SetAnimatorSpeed;
		GameController.Instance.OnBulletTimeEnd			+= SetAnimatorSpeed;
		ResetTriggers();
		Alive 											= true;
	}

	private void OnDestroy() {
		GameController.Instance.OnGameTick				-= GameTick;
		GameController.Instance.OnBulletTick			-= GameTick;
		GameController.Instance.OnBulletTimeStart		-= SetAnimatorSpeed;
		GameController.Instance.OnBulletTimeEnd			-= SetAnimatorSpeed;
	}

	private void SetAnimatorSpeed(float timeScale) {
		GetComponent<Animator>().speed = timeScale;
	}

	private void ResetTriggers() {
		var animator	= GetComponent<Animator>();
		animator.ResetTrigger("ScaleOut");
		animator.ResetTrigger("ScaleIn");
	}

	/// <summary>
	/// The trigger fires only when Alive would change and only for a used, active monster, so
	/// repeated calls with the same value do nothing.
	/// </summary>
	public virtual void Scale(bool scale) {
		if(Use && gameObject.activeSelf && Alive != scale) {
			GetComponent<Animator>().SetTrigger(scale ? "ScaleIn" : "ScaleOut");
			Alive			= scale;
		}
	}

	/// <summary>
	/// Initializes first so the tick handlers exist even if this runs before Awake. The icon's x
	/// scale is set to -1 or 1 with equal chance, mirroring it half the time.
	/// </summary>
	public void SetType(MonsterData data, bool use) {
		Initialize();
		Use									= use;
		this.Data								= data;
		Icon.sprite							= AssetController.Instance.GetMonsterSprite(this.Data.Type, this.Data.Index, false);
		Icon.rectTransform.localScale		= Vector3.one;
		confusedVFX.SetActive(false);

		Icon.transform.localScale			= new Vector3(Random.Range(0.0f, 1.0f) < 0.5f ? -1 : 1,
			1,
			1);
	}

	/// <summary>
	/// Turning on activates the VFX object; turning off only plays its ScaleOut animation, and this
	/// method never deactivates the object.
	/// </summary>
	public virtual void Confuse(bool confused) {
		if(confusedVFX == null) {
			return;
		} else if(confused != confusedVFX.activeSelf) {
			if(confused) {
				confusedVFX.SetActive(confused);
			} else {
				confusedVFX.GetComponent<Animator>().Play("ScaleOut");
			}
		}
	}

	public void Unuse() {
		Use		= false;
		Alive	= false;
	}

	public void Hit() {
		if(Alive) {
			gameObject.GetComponent<Animator>().Play("Hit");
		}
	}

	public void Die() {
		Scale(false);
	}

	/// <summary>
	/// Returns without effect while any catch is running, when this monster is dead, when a boss
	/// comes next, or when no trap is selected.
	/// </summary>
	public void CatchMe() {
		Debug.Log("CATCH ME IF YOU CAN");
		if(IsCurrentlyCatching || !Alive || DataMonsterCollection.Instance.NextIsBoss) {
			return;
		} else {
			if(DataTraps.Instance.CurrentlySelected == null) {
				return;
			}
			var	trapIndex	= DataTraps.Instance.CurrentlySelected.Index;
			// The outcome comes from the selected trap's check of this monster's type, taken
			// before the trap is used up.
			var success		= DataTraps.Instance.CurrentlySelected.Check(Data.Type);
			DataTraps.Instance.CurrentlySelected.Use();
			if(success) {
				AudioController.Instance.PlayAudioClip("fightTrapSuccess");
				MenuController.Instance.ShowOverlay(Overlays.CatchMonster);
				BuildingUnlockController.Instance.MonsterCaught();
			} else {
				AudioController.Instance.PlayAudioClip("fightTrapExploded");
			}
			Confuse(false);
			DataMonsterCollection.Instance.Catch(Data, success);
			SetCatchMode(false, false);
			// The trap is parented to this monster, drawn above its other children and centred at
			// unit scale; it gets the trap index and this monster so it can show the icon and call
			// back when its animation ends.
			var trap		= Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Fight/Trap"));
			trap.transform.SetParent(transform);
			trap.transform.SetAsLastSibling();
			(trap.transform as RectTransform).anchoredPosition			= Vector2.zero;
			trap.transform.localScale									= Vector3.one;
			var anim		= trap.GetComponent<Animator>();
			anim.Rebind();
			anim.Play(success ? "TrapWork" : "TrapBroke");
			var monsterTrap	= trap.GetComponent<MonsterTrap>();
			monsterTrap.TrapIndex		= trapIndex;
			monsterTrap.UpdateContent(trapIndex, this);
			// The shared catch state is set before OnCatchStart is raised, so listeners already
			// see IsCurrentlyCatching as true.
			Alive			= false;
			IsCurrentlyCatching	= true;
			triggeredCatch	= this;
			triggeredCatchWasASuccess	= success;
			if(OnCatchStart != null) {
				OnCatchStart(this);
			}
			GameController.Instance.BulletTimeEnd();
			MonsterController.Instance.DisableCatch();
			DataTraps.Instance.Deselect();
		}
	}

	/// <summary>
	/// Returns unless a catch is in progress, so only the first call after CatchMe has any effect.
	/// </summary>
	public void OnCatchAnimationEnd() {
		if(!IsCurrentlyCatching) {
			return;
		} else {
			IsCurrentlyCatching = false;
			if(OnCatchEnd != null) {
				OnCatchEnd(this);
			}
			// A failed catch brings the target back to life and shows it; a successful one turns
			// its icon back on but deactivates the whole monster.
			if(!triggeredCatchWasASuccess && triggeredCatch != null) {
				triggeredCatch.Alive	= true;
				triggeredCatch.gameObject.SetActive(true);
			} else {
				triggeredCatch.Icon.gameObject.SetActive(true);
				triggeredCatch.gameObject.SetActive(false);
			}
			triggeredCatchWasASuccess	= false;
		}
	}

	/// <summary>
	/// Has no effect before Initialize. The normal crosshair marks recommended targets and the gray
	/// one the rest, and both hide when catch mode is off. The glow depends only on the premium
	/// catch-hint upgrade, and the icon's button takes clicks only while catch mode is on.
	/// </summary>
	public void SetCatchMode(bool enabled, bool recommended) {
		if(initialized) {
			crosshairVFX.SetActive(enabled ? recommended : false);
			crosshairVFXGray.SetActive(enabled ? !recommended : false);
			crosshairGlow.gameObject.SetActive(
				DataShop.InstancePremium.GetLevel(global::Data.UpgradeTypes.PremiumPermanentCatchHints) > 0);
			Icon.GetComponent<Button>().interactable = enabled;
		}
	}

	/// <summary>
	/// Matches the name against MonsterTypes members ignoring case, so "FIRE" yields
	/// MonsterTypes.Fire; a name with no match throws.
	/// </summary>
	public static MonsterTypes GetType(string typeName) {
		typeName	= typeName.ToLower();
		foreach(MonsterTypes type in System.Enum.GetValues(typeof(MonsterTypes))) {
			if(type.ToString().ToLower() == typeName) {
				return type;
			}
		}
		throw new System.Exception("Unable to find correct monster type for '" + typeName + "'!");
    }
}
