/*
 * Lazily created singleton that runs fights as a state machine driven by game ticks. StartFight
 * enters Starting with a timer of 30, GameTick moves Starting to Running, and EndFight enters
 * Ending; after a win the timer then starts the next fight, while after a loss it waits at -1.
 * Public delegates let other code react to each transition and to level and period changes. The
 * current level, highest level and pending boss level are kept in PlayerPrefs. The constructor
 * subscribes to GameController, DataMonsterCollection and Actions hooks, so the first access
 * touches those singletons.
 */
using UnityEngine;
using CraftClicker.Monster;
using CraftClicker.Bonus;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

public class FightController: IInitializable
{
	#region Singleton
	
	public static FightController Instance
	{
		get
		{
			if (unique == null)
			{
				unique = new FightController();
			}
			return unique;
		}
	}
	
	#endregion
	
	#region Events
	
	/// <summary>
	/// These are plain delegate fields, not events, so any caller can replace or invoke them; each
	/// invocation here checks for null first.
	/// </summary>
	public delegate void FightEvent();
	public delegate void TickEvent(float deltaTime);
	public FightEvent OnInitialize;
	public FightEvent OnStartBegan;
	public FightEvent OnStartEnd;
	public FightEvent OnEndBegan;
	public FightEvent OnEndEnd;
	public FightEvent OnAbort;
	public TickEvent OnTick;
	public TickEvent OnTickInBetween;
	public FightEvent OnNext;
	public FightEvent OnBossDown;
	public FightEvent OnRepeat;
	public delegate void IntegerDelegate(int index);
	public IntegerDelegate OnLevelIndexChanged;
	public IntegerDelegate OnPeriodChanged;
	
	#endregion Events
	
	private FightStates currentState = FightStates.Empty;
	private FightStates stateBeforePause = FightStates.Empty;
	
	/// <summary>
	/// Countdown lengths in tick time: the lead-in before Running, and the pause after a win before
	/// the next fight.
	/// </summary>
	private const float timerStart = 30;
	private const float timerNext = 60;
	/// <summary>
	/// Level at which the pending boss fight happens; -1 means none is pending.
	/// </summary>
	private int bossLevel = -1;
	
	private int level = 1;
	private float timer = 1.0f;
	/// <summary>
	/// -1 means the start level has not been set yet.
	/// </summary>
	private int startLevel = -1;

	public bool IsActive
	{
		get {
			// True in every state except the four listed, for example Starting and Running.
			return !(CurrentState == FightStates.Empty 
					 || CurrentState == FightStates.Aborting 
					 || CurrentState == FightStates.Ending 
					 || CurrentState == FightStates.Paused);
		}
	}

	public bool IsInitialized { get; set; }

	public bool IsRunning
	{
		get { return CurrentState == FightStates.Running; }
	}

	public bool IsEnding
	{
		get { return CurrentState == FightStates.Ending; }
	}

	public bool IsAutomaticNext { get; private set; }
	public bool IsEliteFight = false;
	public bool IsBossFight = false;
	/// <summary>
	/// Makes BossData.Setup run once per boss, even when the boss fight is retried after a loss.
	/// </summary>
	private bool bossDataHasBeenSetup = false;

	public bool HasPlayerWon { get; set; }
	
	public DataFight DataFight;
	private bool firstFight = true;
	private bool loaded = false;
	
	public int LevelCurrent
	{
		get { return level; }
		set
		{
			// Side effects run only on an actual change; assigning the same level does nothing.
			if (value != level)
			{
				// Update current level.
				level = value;
				
				// Distribute changed event.
				if (OnLevelIndexChanged != null)
				{
					OnLevelIndexChanged(level);
				}

				// check whether a period has finished, then notify distribution changed event
				if ((level % (DataFight.PeriodDurationStable + DataFight.PeriodDurationTransition) == 0)
					&& (OnPeriodChanged != null))
				{
					OnPeriodChanged(level);
				}

				// Save new current level.
				PlayerPrefs.SetInt("FightLevel", level);
				
				// Fire event if player reached a new "best" level.
				if (level > highestLevelAchieved)
				{
					highestLevelAchieved = level;
					PlayerPrefs.SetInt("HighestLevelAchieved", highestLevelAchieved);
					BuildingUnlockController.Instance.HighestLevelIncreased(highestLevelAchieved);

					IFormulaEvaluatorModule module = ModuleManager.GetModule<IFormulaEvaluatorModule>();
					// The evaluator returns a double; with an interval of 10, new highest levels
					// 10, 20 and so on are reported to Tune.
					if (highestLevelAchieved % module.Evaluate("tuneHighestLevelInterval") == 0)
					{
						TuneSDK.Tune.MeasureEvent(new TuneSDK.TuneEvent("HighestLevelAchieved") {level = highestLevelAchieved});
					}
				}
			}
		}
	}

	public int LevelStart
	{
		get { return startLevel; }
		set
		{
			// Clamps to at least 1 and also assigns LevelCurrent, which fires its events and saves
			// the value.
			startLevel = Mathf.Max(1, value);
			LevelCurrent = startLevel;
		}
	}
	
	/// <summary>
	/// Field initializers run before the constructor body, so this is loaded before the
	/// constructor's LevelCurrent assignment compares against it.
	/// </summary>
	private int highestLevelAchieved = PlayerPrefs.GetInt("HighestLevelAchieved", 0);
	public int HighestLevelAchieved {
	    get {
	        return this.highestLevelAchieved;
	    }
	}

	public FightStates CurrentState
	{
		get
		{
			return currentState;
		}
		private set
		{
			currentState = value;
		}
	}
	
	private FightController()
	{
		// DataFight must exist before LevelCurrent is set, because the setter reads its period
		// durations.
		DataFight = new DataFight();

		DataFight.LoadEnemyResistanceDistribution();
		OnPeriodChanged += DataFight.RecalculateEnemyResistanceDistribution;
		
		// Load stored level number so when starting a new fight it continues with the saved level.
		LevelCurrent = PlayerPrefs.GetInt("FightLevel", 1);
		bossLevel = PlayerPrefs.GetInt("BossLevel", -1);

        OnNext += Actions.FightWin.Invoke;
        OnRepeat += Actions.FightLose.Invoke;
		// Generates a bonus item for the defeated boss's type and page, adds it, and broadcasts
		// it.
		OnBossDown += delegate() {
			MonsterTypes type = DataMonsterCollection.Instance.BossType;
			int page = DataMonsterCollection.Instance.BossPageIndex;
			BonusItemData data = SBonusItemDataContainer.Instance.GenerateAndAdd(type, page);
			Actions.FightBossWin.Invoke(data);
			BuildingUnlockController.Instance.ItemCollected();
		};

        DataMonsterCollection.Instance.OnBossIsFreakingOut += TriggerBossFight;
		// GameTick is attached to both tick sources, so it runs on whichever one GameController
		// raises.
		GameController.Instance.OnGameTick += GameTick;
		GameController.Instance.OnBulletTick += GameTick;
		
		OnEndBegan += GameController.Instance.BulletTimeEnd;
		OnAbort += GameController.Instance.BulletTimeEnd;
	}
	
	#region Handling
	
	private void GameTick(float deltaTime)
	{
		// Pause also sets Empty, so a paused fight ignores ticks.
		if (CurrentState == FightStates.Empty) return;
		switch (CurrentState)
		{
			case FightStates.Starting:
				// A timer of -1 marks waiting without a countdown.
				if (timer != -1)
				{
					timer -= deltaTime;
					if (timer <= 0)
					{
						CurrentState = FightStates.Running;
						if (OnStartEnd != null) OnStartEnd();
					}
				}
				break;
			case FightStates.Ending:
				if (timer != -1)
				{
					if (OnTickInBetween != null) OnTickInBetween(deltaTime);
					timer -= deltaTime;
					if (timer <= 0)
					{
						// The next fight starts on the same tick its countdown expires.
						if (OnEndEnd != null) OnEndEnd();
						StartFight(1);
					}
				}
				break;
			case FightStates.Aborting:
				// AbortFight does not reset the timer, so this uses whatever is left; after a loss
				// (-1), the state turns Empty on the next tick.
				timer -= deltaTime;
				if (timer <= 0)
				{
					CurrentState = FightStates.Empty;	
				}
				break;
			case FightStates.Running:
				IsAutomaticNext = false;
				if (OnTick != null) OnTick(deltaTime);
				break;
		}
	}

	public void TriggerBossFight(MonsterTypes bossType)
	{
		DataMonsterCollection.Instance.BossType = bossType;
		// The boss waits at the next level and is saved, so it survives a restart.
		bossLevel = LevelCurrent + 1;
		PlayerPrefs.SetInt("BossLevel", bossLevel);
		Debug.Log("Boss Fight at Level " + bossLevel + " with type " + bossType);
	}

	public void StartFight(int lvl = 1)
	{
		// lvl becomes the current level, at least 1; on the very first start it is replaced by the
		// saved FightLevel.
		lvl = Mathf.Max(1, level);

		if (firstFight)
		{
			if (!loaded)
			{
				lvl = PlayerPrefs.GetInt("FightLevel", lvl);
				loaded = true;
			}

			if (LevelStart == -1)
			{
				LevelStart = Mathf.Max(LevelCurrent, 1);
			}

			bossLevel = PlayerPrefs.GetInt("BossLevel", -1);
			// Boss status is worked out here only on the first fight; after that, EndFight sets
			// it.
			IsBossFight = lvl == bossLevel;
			UIFightHUD.Instance.BossFogImage.SetActive(IsBossFight);

			LevelStart = lvl;
			LevelCurrent = lvl;
			firstFight = false;
		}
		
		Initialize();
		timer = timerStart;
		CurrentState = FightStates.Starting;

		// Elite only when the formula evaluates to exactly 1; at level 12 it evaluates
		// "MiniBossLevel(12)".
		IsEliteFight = ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("MiniBossLevel(" + level + ")") == 1;
		AudioController.Instance.PlayMusic(IsEliteFight || IsBossFight ? "musicBoss" : "musicFight");
			
		if(IsBossFight)
		{
			AudioController.Instance.PlayAudioClip("fightEncounterBoss");

			if(!bossDataHasBeenSetup)
			{
				BossData.Instance.Setup(lvl, ClickerController.Instance.FightClicker.Player);
				bossDataHasBeenSetup = true;
			}
		}

		if (OnStartBegan != null) OnStartBegan();
	}

	public void Initialize()
	{
		if (!IsInitialized)
		{
			if (OnInitialize != null) OnInitialize();
			IsInitialized = true;
		}
	}
	
	public void AbortFight()
	{
		// Repeated aborts are ignored. OnAbort carries AudioController.StopMusic and the end of
		// bullet time.
		if (CurrentState != FightStates.Aborting)
		{
			CurrentState = FightStates.Aborting;
			IsAutomaticNext = false;
			if (OnAbort != null) OnAbort();
		}
	}
	
	public void EndFight()
	{
		AudioController.Instance.StopMusic();
		CurrentState = FightStates.Ending;
		IsAutomaticNext = true;
		
		if (HasPlayerWon)
		{
			AudioController.Instance.PlayAudioClip("fightVictory");

			bool startedNextFightImmediately = false;
			// Example: a boss is triggered at level 5, so bossLevel is 6. Winning at 5 makes the
			// next fight a boss fight at level 6. Winning the boss resets bossLevel to -1 first,
			// so the next fight is not a boss fight and the level stays at 6.
			timer = timerNext;

			if(IsBossFight) {
				if (OnBossDown != null) {
					OnBossDown();
					// After a boss win, OnNext is not raised; OnBossDown handles the reward
					// instead.
					startedNextFightImmediately = true;
				}
				bossLevel = -1;
				bossDataHasBeenSetup = false;
				PlayerPrefs.SetInt("BossLevel", bossLevel);
			}

			bool nextLevelIsBossFight = level + 1 == bossLevel; //we don't want to block all the fog gates at the moment we trigger a boss,
			                                                    //but once a boss has been slain
			if(!IsBossFight)
			{
				IsBossFight = nextLevelIsBossFight;
				UIFightHUD.Instance.BossFogImage.SetActive(IsBossFight);
				LevelCurrent++;
			}
			else
			{
				IsBossFight = nextLevelIsBossFight;
				UIFightHUD.Instance.BossFogImage.SetActive(IsBossFight);

				if(OnLevelIndexChanged != null)
					OnLevelIndexChanged(level);
			}
			
			if (OnNext != null && !startedNextFightImmediately)
				OnNext();
		}
		else
		{
			AudioController.Instance.PlayAudioClip("fightDefeat");
			
			// A loss leaves Ending paused until something else acts; SkipTimer sets 0, and the
			// next tick then runs OnEndEnd and StartFight.
			timer = -1;
			if (OnRepeat != null) OnRepeat();
		}

		if (OnEndBegan != null) OnEndBegan();
	}
	
	public void Pause()
	{
		// Calling Pause twice stores Empty, and Resume then leaves the fight Empty.
		stateBeforePause = CurrentState;
		CurrentState = FightStates.Empty;
	}
	
	public void Resume()
	{
		CurrentState = stateBeforePause;
	}
	
	public void SkipTimer()
	{
		// The current countdown ends on the next tick, including the wait after a loss.
		timer = 0;
	}
	
	public void Reset()
	{
		AbortFight();
		IsBossFight = false;
		IsEliteFight = false;
		// The start level comes from the player's upgrade value, at least 1, and through
		// LevelStart it also resets and saves the current level.
		LevelStart = Mathf.Max(1, (int) Values.Upgrade(ValueMediators.Player, Data.UpgradeTypes.CrystalShopStartAtLaterLevel, GameCurrencies.Default));
		bossLevel = -1;
		bossDataHasBeenSetup = false;
		PlayerPrefs.SetInt("BossLevel", bossLevel);
	}
	
	#endregion Handling
	
	#region CombatController
	
	private static FightController unique;
	
	#endregion CombatController
}
