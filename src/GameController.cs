/*
 * Drives the game's start-up and main loop as a singleton. Awake hooks subscribers onto the tick
 * and pause events and starts a coroutine that fetches the four balancing CSV files from a network
 * share, or takes them from bundled Resources when the share cannot be reached. Load then feeds
 * the files to the formula evaluator and the data containers and sets loaded. While in Starting,
 * Update retries Initialize each frame until every listed controller and the MenuController report
 * ready, then switches to Running and raises OnGameTick each frame, or OnBulletTick during bullet
 * time. Pausing, quitting and ending all save the played time to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CraftClicker.Tutorial;
using CraftClicker.Bonus;
using Alvario.Modules.Core;
using UnityEngine;

/// <summary>
/// This is the main game controller, treat it as an arbiter that resolves conflicts and sets priorities.
/// </summary>
public class GameController : MonoBehaviour, IInitializable
{

	/// <summary>
	/// Load waits until input holds one entry per name in this list. The bundled fallback for each
	/// name is the Resources asset Config/&lt;name without .csv&gt;, e.g. Config/crc_items.
	/// </summary>
	private static readonly List<string> files = new List<string>() { "Functions.csv", "Constants.csv", "crc_item_modifiers.csv", "crc_items.csv" };
	private const string path = @"\\fileserver.example\public\games\Apps\CraftClicker\04_Balancing\config";
	/// <summary>
	/// Format template for ToString, filled with UserIsOnline, SecondsInBetween, WorldTime and
	/// OldWorldTime in that order.
	/// </summary>
	private const string toString = "Is Online = {0}\nSecond Span = {1} \nTime = {2}\nOld Time = {3}";
	public event GameEvent OnInitialized;

	public event GameEvent OnEnd;
	public event TickEvent OnGameTick;
	public event TickEvent OnBulletTick;
	public event GameEvent OnPause;
	public event GameEvent OnResume;
	public event BulletTimeDelegate OnBulletTimeStart;
	public event BulletTimeDelegate OnBulletTimeEnd;
	/// <summary>
	/// Multiplier applied to Time.deltaTime for both tick events; it is 1 outside bullet time.
	/// </summary>
	public float BulletTimeScale
	{
		get;
		private set;
	}
	private bool hasFileServerConnection;
	private bool loaded;
	/// <summary>
	/// Real, unscaled seconds left in the current bullet time, and its starting length; their ratio
	/// is NormalizedBulletTime.
	/// </summary>
	private float bulletTimeRemaining;
	private float bulletTimeMax;
	/// <summary>
	/// State that ResumeGame restores when a pause ends.
	/// </summary>
	private States stateBeforePause;
	private IInitializable ui;
	/// <summary>
	/// Found lazily by scanning the components of the scene object named UI for one that implements
	/// IInitializable. If several match, the last one wins; a failed lookup is retried on the next
	/// access because ui stays null.
	/// </summary>
	public IInitializable UI
	{
		get
		{
			if (ui == null)
			{
				GameObject uiObject = UnityEngine.GameObject.Find("UI");
				if (uiObject != null)
				{
					foreach (MonoBehaviour mb in uiObject.GetComponents<MonoBehaviour>())
					{
						if (mb.GetType().GetInterface(typeof(IInitializable).ToString()) != null)
							ui = mb as IInitializable;
					}
				}
			}
			return ui;
		}
	}
	/// <summary>
	/// Evaluating this calls MenuController.Initialize as a side effect, so each check also
	/// advances the menu's own setup; it is false while no MenuController exists.
	/// </summary>
	private bool canBeInitialized
	{
		get
		{
			if (MenuController.Instance != null)
			{
				MenuController.Instance.Initialize();
				return MenuController.Instance.IsInitialized;
			}

			return false;
		}
	}
	public static GameController Instance
	{
		get;
		private set;
	}
	public bool IsInitialized
	{
		get;
		set;
	}
	public States State
	{
		get;
		private set;
	}
	public bool BulletTime
	{
		get
		{
			return State == States.BulletTime;
		}
	}
	public float NormalizedBulletTime
	{
		get
		{
			// Fraction of bullet time left, e.g. 1 second left of 4 gives 0.25. It is 0 before any
			// bullet time has started, which avoids a division by zero.
			return bulletTimeMax == 0 ? 0 : bulletTimeRemaining / bulletTimeMax;
		}
	}
	private double currentTimePlayed;
	public bool UserIsOnline
	{
		get;
		private set;
	}
	public bool TimeIsInValidRange
	{
		get
		{
			// True when WorldTime is less than a minute away from the device's UTC clock, in
			// either direction.
			return Math.Abs((WorldTime - DateTime.UtcNow).TotalSeconds) < 60;
		}
	}
	public DateTime WorldTime
	{
		get;
		private set;
	}
	public DateTime OldWorldTime
	{
		get;
		private set;
	}
	public double SecondsInBetween
	{
		get
		{
			// Whole seconds from the saved time to the current one, rounded down, e.g. 90.7 s
			// gives 90. It is 0 when the saved time is later than WorldTime.
			return DateTime.Compare(OldWorldTime, WorldTime) > 0 ? 0 : Math.Floor((WorldTime - OldWorldTime).TotalSeconds);
		}
	}
	private readonly string projectPath = Directory.GetCurrentDirectory();
	/// <summary>
	/// Raw CSV text keyed by file name, filled by the loaders and emptied once Load has used it.
	/// </summary>
	private Dictionary<string, string> input = new Dictionary<string, string>();
	/// <summary>
	/// Controllers handled by Initialize; the list is built once, on its first call that gets past
	/// the readiness check.
	/// </summary>
	private List<IInitializable> toInitialize = new List<IInitializable>();

	#region monobeh

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(this);
		}

		// A random user id is created once, kept in PlayerPrefs across sessions and handed to the
		// analytics SDK.
		if (!PlayerPrefs.HasKey("UserID")) {
			PlayerPrefs.SetString("UserID", UnityEngine.Random.Range(0, int.MaxValue).ToString());
		}

		// SDK start-up failures are caught and only logged, so the rest of Awake still runs.
		try {
			TuneSDK.Tune.Init("YOUR_TUNE_ADVERTISER_ID", "YOUR_TUNE_CONVERSION_KEY");
			TuneSDK.Tune.SetDebugMode(Debug.isDebugBuild);
			TuneSDK.Tune.SetUserId(PlayerPrefs.GetString("UserID"));
			TuneSDK.Tune.MeasureSession();
		}
		catch
		{
			Debug.Log("rip Tune");
		}

		BulletTimeScale = 1;
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if (!Application.isMobilePlatform) {
			// Desktop builds get a fixed portrait window: 480x640 scaled by 1.3 gives 624x832,
			// windowed.
			float scale = 1.3f;
			Screen.SetResolution((int)Mathf.Round(480f * scale), (int)Mathf.Round(640f * scale), false);
		}

		// Subscribed before GameResources.Load, so any value change raised during loading already
		// reaches the crystal bonus reset.
		GameResources.OnValueChanged += DataCrystal.Instance.ResetAdditiveBonus;
		GameResources.Load();

		LanguageLoader.Instance.Load("Language/Translation");

		new TouchControl();
		new MouseControl();

		// Input runs from the tick events rather than from its own Update, so it stops while
		// paused and receives scaled time in bullet time.
		OnGameTick += InputControl.Current.PerformGameTick;
		OnBulletTick += InputControl.Current.PerformBulletTick;
		InputControl.Current.IsListening = true;

		OnGameTick += SBuildingsContainer.Instance.InitialUpgradeStarRefresh;

		hasFileServerConnection = false;
		// Loading is asynchronous. Until the coroutine reaches Load, loaded stays false and Update
		// only counts played time.
		StartCoroutine(CheckConnectionToFileServer());

		// PauseGame raises OnPause, so every pause also saves.
		OnPause += Save;
		State = States.Starting;
		currentTimePlayed = 0;

		Application.runInBackground = true;

		// The ad timer keeps running during bullet time as well.
		OnGameTick += AdHandler.TickTimer;
		OnBulletTick += AdHandler.TickTimer;
	}

	IEnumerator CheckConnectionToFileServer()
	{
		string path = @"file://\\fileserver.example\public\games\Apps\CraftClicker\readme.txt";
		WWW request = new WWW(path);
		yield return request;

		// Any downloaded byte counts as a connection. Otherwise every file is taken at once from
		// the bundled Resources copies.
		hasFileServerConnection = request != null && request.bytesDownloaded > 0;

		if (hasFileServerConnection)
		{
			StartCoroutine(LoadFiles());
		}
		else
		{
			foreach (string file in files)
			{
				input.Add(file, Resources.Load<TextAsset>("Config/" + file.Replace(".csv", string.Empty)).text);
			}

			Load();
		}
	}

	/// <summary>
	/// Does nothing until Load has run and the menu is ready; Update calls it again each frame
	/// while State is Starting.
	/// </summary>
	public void Initialize()
	{
		if (loaded && canBeInitialized)
		{
			if (toInitialize.Count == 0)
			{
				toInitialize.Add(TutorialController.Instance);
				toInitialize.Add(SModifierContainer.Instance);
				toInitialize.Add(VillageInitializer.Instance);
				toInitialize.Add(FightVFX.Instance);
				toInitialize.Add(DataMonsterCollection.Instance);
				toInitialize.Add(SBuildingsContainer.Instance);
				toInitialize.Add(SBonusItemDataContainer.Instance);
				toInitialize.Add(ClickerController.Instance);
				toInitialize.Add(DataTraps.Instance);
				toInitialize.Add(NotificationController.Instance);
				toInitialize.Add(ScreenController.Instance);
				toInitialize.Add(PopupController.Instance);
				toInitialize.Add(OverlayController.Instance);
			}

			// Clearing every flag first makes each pass call Initialize on the controllers again
			// instead of relying on flags left by an earlier pass.
			foreach (IInitializable initializable in toInitialize)
			{
				initializable.IsInitialized = false;
			}

			IsInitialized = true;
			foreach (IInitializable initializable in toInitialize)
			{
				if (!initializable.IsInitialized)
				{
					initializable.Initialize();
					// A single controller that is not ready makes the whole pass fail, so the next
					// frame retries the full list.
					IsInitialized &= initializable.IsInitialized;

					if (!initializable.IsInitialized)
					{
						Debug.Log(initializable.GetType() + " is not initialized yet!");
					}
				}
			}
			IsInitialized &= MenuController.Instance.IsInitialized;

			Debug.Log((IsInitialized ? "Initialized! " : "Initializing... ") + this.GetType().Name);

			// On success the Welcome screen opens before OnInitialized subscribers run.
			if (IsInitialized)
			{
				MenuController.Instance.OpenScreen(Screens.Welcome);
				if (OnInitialized != null)
				{
					OnInitialized();
				}
			}
		}
	}

	private void OnApplicationQuit()
	{
		Save();
	}

	/// <summary>
	/// Pause and focus changes pause or resume the game only on mobile; on desktop the game keeps
	/// running in the background.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (paused && Application.isMobilePlatform)
		{
			PauseGame();
		}
	}

	private void OnApplicationFocus(bool focused)
	{
		if (focused && Application.isMobilePlatform)
		{
			ResumeGame();
		}
	}

	private void Update()
	{
		// Played time builds up from the first frame, before loading finishes and while paused;
		// Save adds it to WorldTime.
		currentTimePlayed += Time.deltaTime;

		if (loaded)
		{
			if (TutorialController.Instance.Finished)
			{
				// Once the tutorial is finished, Back or Escape first closes an open popup, then
				// leaves the status bar's parent, and asks to quit only at top level.
				if (Input.GetKeyUp(KeyCode.Backspace) || Input.GetKeyUp(KeyCode.Escape))
				{
					if (UIPopup.IsOpen)
					{
						MenuController.Instance.ActivePopup.Close();
					}
					else if (UIStatusbar.Instance != null && UIStatusbar.Instance.Parent != null)
					{
						UIStatusbar.Instance.Parent.Exit();
					}
					else
					{
						MenuController.Instance.ShowQuestionPopup().Setup("popup_Quit", Actions.GameQuit, null);
					}
				}
			}

			switch (State)
			{
				case States.Starting:
					// Stays in Starting until an Initialize pass succeeds.
					if (!IsInitialized)
					{
						Initialize();

						if (!IsInitialized)
						{
							break;
						}
					}

					State = States.Running;
					break;
				case States.Running:
					if (OnGameTick != null)
					{
						// Subscribers receive deltaTime multiplied by BulletTimeScale.
						OnGameTick(Time.deltaTime * BulletTimeScale);
					}

					break;
				case States.BulletTime:
					// The countdown uses real time while subscribers get scaled time: 2 s at scale
					// 0.5 gives them 1 s of game time. On the frame the countdown runs out,
					// BulletTimeEnd resets the scale first, so the last OnBulletTick uses scale 1.
					bulletTimeRemaining -= Time.deltaTime;
					if (bulletTimeRemaining <= 0)
					{
						BulletTimeEnd();
					}

					if (OnBulletTick != null)
					{
						OnBulletTick(Time.deltaTime * BulletTimeScale);
					}
					break;
				case States.Paused:
					break;
				case States.Ending:
					// Reached only after EndGame has saved.
					Application.Quit();
					break;
			}
		}
	}
	#endregion

	/// <summary>
	/// Downloads the files one at a time, each waiting for the one before it.
	/// </summary>
	IEnumerator LoadFiles()
	{
		foreach (string file in files)
		{
			string url = @"file://\\fileserver.example\public\games\Apps\CraftClicker\04_Balancing\config\" + file;
			WWW request = new WWW(url);
			yield return request;

			if (string.IsNullOrEmpty(request.error))
			{
				// Files are added one by one; a file that fails to download is taken from the
				// bundled copies, so input.Count still reaches files.Count.
				input.Add(file, ReformatTextFromRequest(request.text));
			}
			else
			{
				input.Add(file, Resources.Load<TextAsset>("Config/" + file.Replace(".csv", string.Empty)).text);
			}

			// Releases the request before the next download starts.
			request.Dispose();
		}

		Load();
	}

	private void Load()
	{
		// Runs once, and only when all files are present; the four keys below depend on the names
		// in files.
		if (input.Count == files.Count && !loaded)
		{
			// Constants and functions go to the formula evaluator, and the two crc files go to the
			// modifier and item containers as raw text.
			InitializeFormulaEvaluator(input["Constants.csv"], input["Functions.csv"]);
			SModifierContainer.Instance.SetRaw(input["crc_item_modifiers.csv"]);
			SItemSchemaContainer.Instance.SetRaw(input["crc_items.csv"]);
			// The raw text is dropped once it has been handed over; loaded stops this block from
			// running again.
			input.Clear();

			loaded = true;

			// Post-load steps: the crystal bonus is computed from the committed crystals, ads are
			// set up, then the modules are told that loading has finished.
			DataCrystal.Instance.CalculateAdditiveBonus(GameResources.CrystalsCommitted);
			AdHandler.Initialize();
			ModuleManager.OnFinishLoading();
		}
	}

	private static string ReformatTextFromRequest(string text)
	{
		// Carriage returns become spaces, so "a;b\r\n" turns into "a;b \n" and each CRLF line ends
		// with a trailing space instead of \r.
		text = text.Replace('\r', ' ');
		return text;
	}

	#region GameFlow

	/// <summary>
	/// Guards StartGame so that it runs once per session. It is set before the work, so a thrown
	/// exception still counts as started.
	/// </summary>
	bool GameStarted = false;
	public void StartGame()
	{
		try
		{
			if (!GameStarted)
			{
				GameStarted = true;
				// Only an unfinished tutorial changes anything here: the city opens, and the quick
				// navigation bar stays hidden until the tutorial's OnEnd shows it again.
				if (!CraftClicker.Tutorial.TutorialController.Instance.Finished)
				{
					FindObjectOfType<TutorialListener>().Listen();
					TutorialController.Instance.Load();
					MenuController.Instance.OpenScreen(Screens.City);
					UIQuickNavigationBar.Instance.gameObject.SetActive(false);
					TutorialController.Instance.OnEnd += delegate (TutorialStep trigger) {
						UIQuickNavigationBar.Instance.gameObject.SetActive(true);
					};
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void PauseGame()
	{
		// A repeated pause is ignored, so stateBeforePause keeps the state from before the first
		// pause.
		if (State != States.Paused)
		{
			stateBeforePause = State;
			State = States.Paused;

			if (OnPause != null)
			{
				OnPause();
			}
		}
	}

	public void ResumeGame()
	{
		// Only a paused game resumes, to the state it was paused in (Starting, Running or
		// BulletTime).
		if (State == States.Paused)
		{
			State = stateBeforePause;
			if (OnResume != null)
			{
				OnResume();
			}
		}
	}

	public void BulletTimeStart(float duration, float timeScale = 0.5f)
	{
		// Non-positive durations are ignored. OnBulletTimeStart fires before State changes, and a
		// new call during bullet time restarts the countdown with the new length.
		if (duration > 0)
		{
			BulletTimeScale = timeScale;
			bulletTimeMax = duration;
			bulletTimeRemaining = bulletTimeMax;

			if (OnBulletTimeStart != null)
			{
				OnBulletTimeStart(timeScale);
			}

			State = States.BulletTime;
		}
	}

	public void BulletTimeEnd()
	{
		// Always returns to Running at scale 1, and OnBulletTimeEnd receives that scale.
		BulletTimeScale = 1;
		bulletTimeRemaining = 0;

		if (OnBulletTimeEnd != null)
		{
			OnBulletTimeEnd(1);
		}

		State = States.Running;
	}

	public void EndGame()
	{
		// Subscribers run before the save, and the game quits on the next Update.
		if (OnEnd != null)
		{
			OnEnd();
		}

		Save();
		State = States.Ending;
	}

	private void Save()
	{
		// The saved time is WorldTime plus the seconds played this session, written in invariant
		// culture so that SetTime can parse it back; before SetTime there is no time to save.
		if (WorldTime != DateTime.MinValue)
			PlayerPrefs.SetString("SavedTime", WorldTime.AddSeconds(currentTimePlayed).ToString(CultureInfo.InvariantCulture));
		// Flushes PlayerPrefs, including the user id, even when no time was saved.
		PlayerPrefs.Save();
	}

	public void SetTime(DateTime time, bool online)
	{
		UserIsOnline = online;
		// With no saved time the old time equals the new one, so SecondsInBetween is 0. A saved
		// 10:00:00 and a new 10:05:00 give 300.
		string oldTime = PlayerPrefs.GetString("SavedTime", string.Empty);
		OldWorldTime = oldTime == string.Empty ? time : DateTime.Parse(oldTime, CultureInfo.InvariantCulture);
		WorldTime = time;
	}

	public void InitializeFormulaEvaluator(string constants, string functions)
	{
		Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule module = ModuleManager.RegisterModule<Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule>(new Alvario.Modules.FormulaEvaluator.FormulaEvaluatorModule());

		module.InitializeDefaultFunctionsAndConstants();

		// En dashes become minus signs and \r is removed before splitting on \n, so each list
		// entry is one CSV row.
		constants = constants.Replace('–', '-');
		constants = constants.Replace("\r", string.Empty);
		// Rows are passed with ';' as the separator; function rows are also given ','.
		module.AddConstantsFromFile(constants.Split('\n'), ';');

		functions = functions.Replace('–', '-');
		functions = functions.Replace("\r", string.Empty);
		module.AddFunctionsFromFile(functions.Split('\n'), ';', ',');

		// DataFight.InitializeConstants runs only after both files have been added.
		DataFight.InitializeConstants();
	}

	public delegate void GameEvent();
	public delegate void TickEvent(float deltaTime);
	public delegate void BulletTimeDelegate(float timeScale);
	public enum States
	{
		Starting,
		Running,
		Paused,
		Ending,
		BulletTime
	}

	public override string ToString()
	{
		return this.GetType().Name + "\n" + string.Format(toString, UserIsOnline, SecondsInBetween, WorldTime, OldWorldTime);
	}
	#endregion
}
