/*
 * Runs the fight overlay: health and shield bars, spell and trap bars, and the boss announcement.
 * Initialize is reached from OnEnable and from several public methods. It hooks trap, fight and
 * boss events once, and those events then push updates. AttachOrRemove hooks the entities'
 * OnChanged events to RefreshHealthBars. Update advances the timers that throttle the health text,
 * and fades the HUD when the scroller crosses a fixed position during an active fight.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFightHUD : MonoBehaviour, IInitializable
{
	/// <summary>
	/// Normalized scroller position whose crossing, in either direction, triggers a fade.
	/// </summary>
	private const float SCROLLER_FADE_THRESHOLD = 0.6f;

	public static UIFightHUD Instance;

	public Text TextHealthBarEnemy;

	public Text TextHealthBarPlayer;

	private float updateTimerEnemy;

	private float updateTimerPlayer;

	public float updateTimerIntervalEnemy;

	public float updateTimerIntervalPlayer;

	public BulletTimeVFX BulletTime;

	public UIHealthBar Player;

	public UIHealthBar Enemy;

	public UILevel Level;

	public GameObject SpellBar;

	public GameObject TrapBar;

	public Text TrapButtonCounter;

	private float ScrollerNormalizedPositionLastFrame;

	public Animator animator;

	/// <summary>
	/// Set once FadeIn has fired its trigger, so neither FadeIn nor FadeOut re-triggers the
	/// animator while already in that state.
	/// </summary>
	public bool FadingIn;

	public GameObject BossAnnounce;

	public Animator BossAnnounceAnimator;

	public Button TrapButton;

	public GameObject TrapLock;

	public GameObject Counter;

	public GameObject BossFogImage;

	public bool IsInitialized
	{
		get;
		set;
	}

	private void OnEnable()
	{
		Initialize();
	}

	private void Update()
	{
		updateTimerEnemy += Time.deltaTime;
		updateTimerPlayer += Time.deltaTime;
		if (FightController.Instance.IsActive)
		{
			// Example: 0.55 last frame and 0.65 now is an upward crossing, so the HUD fades in;
			// staying at 0.65 next frame triggers nothing.
			if (ScrollerNormalizedPositionLastFrame <= SCROLLER_FADE_THRESHOLD && Scroller.NormalizedScrollPosition > SCROLLER_FADE_THRESHOLD)
			{
				FadeIn();
			}
			else if (ScrollerNormalizedPositionLastFrame >= SCROLLER_FADE_THRESHOLD && Scroller.NormalizedScrollPosition < SCROLLER_FADE_THRESHOLD)
			{
				FadeOut();
			}
		}
		ScrollerNormalizedPositionLastFrame = Scroller.NormalizedScrollPosition;
	}

	public void Initialize()
	{
		// Instance is reassigned on every call, but the event hooks below are added only once
		// because of IsInitialized.
		Instance = this;
		if (!IsInitialized)
		{
			foreach (Trap trap in DataTraps.Instance.Traps)
			{
				trap.Changed += RefreshCatchButton;
			}
			FightController.Instance.OnStartBegan += RefreshCatchButton;
			FightController.Instance.OnEndBegan += RefreshCatchButton;
			FightController.Instance.OnBossDown += EnableTrapButton;
			DataMonsterCollection.Instance.OnBossIsFreakingOut += AnnounceBoss;
			IsInitialized = true;
		}
	}

	public void SetActive(bool active)
	{
		Initialize();
		Level.gameObject.SetActive(active);
		Player.gameObject.SetActive(active);
		Enemy.gameObject.SetActive(active);
		Building building = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy);
		// The spell bar is touched only if one of these four spells has a level above zero;
		// otherwise its active state is left as it was, and the trap bar below works the same way.
		if (building.BuildingData.GetLevel(Data.UpgradeTypes.SpellMeteor) > 0 || building.BuildingData.GetLevel(Data.UpgradeTypes.SpellRocket) > 0 || building.BuildingData.GetLevel(Data.UpgradeTypes.SpellFlash) > 0 || building.BuildingData.GetLevel(Data.UpgradeTypes.SpellDarkRitual) > 0)
		{
			SpellBar.SetActive(active);
		}
		if (SBuildingsContainer.Instance.GetBuilding(BuildingTypes.TrapShop).Unlock.HasBeenBought && DataTraps.Instance.StoredTotal > 0)
		{
			TrapBar.SetActive(active);
		}
	}

	public void FadeIn()
	{
		if (!FadingIn)
		{
			animator.SetTrigger("FadeIn");
			FadingIn = true;
		}
	}

	public void FadeOut()
	{
		if (FadingIn)
		{
			animator.SetTrigger("FadeOut");
			FadingIn = false;
		}
	}

	public void RefreshHealthBars(Entity entity)
	{
		RefreshHealthBars(entity, false);
	}

	public void RefreshHealthBars(Entity entity, bool forceRefresh)
	{
		Initialize();
		// Only enemy-party entities update the enemy bar; any other entity, and any entity when
		// Enemy is unassigned, updates the player bar.
		if (Enemy != null && entity.Party == Parties.Enemy)
		{
			// The bar fraction changes on every call while the text is throttled; for example 250
			// of 1000 health gives 0.25.
			Enemy.ToValueHealth = (float)(entity.Health.Value / entity.Health.ValueMax);
			if (updateTimerEnemy >= updateTimerIntervalEnemy || forceRefresh)
			{
				updateTimerEnemy = 0f;
				TextHealthBarEnemy.text = string.Format("{0} / {1}", GameUtility.GetFormattedGameResource(entity.Health.Value), GameUtility.GetFormattedGameResource(entity.Health.ValueMax));
			}
		}
		else
		{
			Player.ToValueHealth = (float)(entity.Health.Value / entity.Health.ValueMax);
			// A zero shield maximum snaps the shield bar to empty instead of dividing by zero.
			if (entity.Shield.ValueMax == 0.0)
			{
				Player.SetShieldValue(0f);
			}
			else
			{
				Player.ToValueShield = (float)(entity.Shield.Value / entity.Shield.ValueMax);
			}
			if (updateTimerPlayer >= updateTimerIntervalPlayer || forceRefresh)
			{
				updateTimerPlayer = 0f;
				TextHealthBarPlayer.text = string.Format("{0} / {1}", GameUtility.GetFormattedGameResource(entity.Health.Value), GameUtility.GetFormattedGameResource(entity.Health.ValueMax));
			}
		}
	}

	public void AttachOrRemove(bool attach, FightClicker clicker)
	{
		if (attach)
		{
			clicker.Player.OnChanged += RefreshHealthBars;
			clicker.Enemy.OnChanged += RefreshHealthBars;
		}
		else
		{
			if (clicker.Player != null)
			{
				clicker.Player.OnChanged -= RefreshHealthBars;
			}
			if (clicker.Enemy != null)
			{
				clicker.Enemy.OnChanged -= RefreshHealthBars;
			}
		}
	}

	private void RefreshCatchButton(Trap t)
	{
		RefreshCatchButton();
	}

	public void RefreshCatchButton()
	{
		// The trap bar shows only during an active fight, with the trap shop bought and at least
		// one trap stored; the counter text updates regardless.
		TrapBar.SetActive(FightController.Instance.IsActive && SBuildingsContainer.Instance.GetBuilding(BuildingTypes.TrapShop).Unlock.HasBeenBought && DataTraps.Instance.StoredTotal > 0);
		TrapButtonCounter.text = $"{DataTraps.Instance.StoredTotal}";
	}

	public void AnnounceBoss(MonsterTypes monsterType)
	{
		Counter.SetActive(false);
		TrapLock.SetActive(true);
		TrapButton.interactable = false;
		// The trap lock above applies either way, but the banner and bullet time happen only
		// during an active fight.
		if (FightController.Instance.IsActive)
		{
			BossAnnounce.SetActive(true);
			BossAnnounceAnimator.SetTrigger("BossAnnounce");
			GameController.Instance.BulletTimeStart(5f, 0f);
		}
	}

	public void AnnounceBossEnd()
	{
		BossAnnounce.SetActive(false);
		GameController.Instance.BulletTimeEnd();
	}

	public void EnableTrapButton()
	{
		Counter.SetActive(true);
		TrapLock.SetActive(false);
		TrapButton.interactable = true;
	}
}
