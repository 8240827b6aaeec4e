/*
 * Welcome screen that checks connectivity and fetches the current time before the player can
 * start. Opening runs Check, which starts a reachability coroutine and subscribes RefreshStart to
 * game ticks. On success a second coroutine downloads the time, which is parsed and passed to
 * GameController as online. On any failure the local UTC clock is kept, online stays false and the
 * retry panel appears. StartGame switches to the city screen and drops the tick subscription.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Alvario.Modules.Core;
using Alvario.Modules.Payment;

/// <summary>
/// Checks the network for connection and time.
/// Three relevant components: text (status regarding connection), start button panel, and the loading stripes. They run their own animation loops!
/// </summary>
public class UIScreenWelcome : UIScreen
{
    /// <summary>
    /// Host probed by the reachability check; the time itself comes from utcTimeURL.
    /// </summary>
    private const string utcTimeIP = "203.0.113.10";
    private const string utcTimeURL = "http://time.publisher.example/trans/dungeonMatchTimer.php";
    private const float STRIPES_TIMER_MAX = 5f;

    private ConnectionCheck check;
    private ConnectionResult result;

	private bool isChecking = false;
    
    public RectTransform RetryPanel;
    public GameObject StartPanel;

    public Text State;
    public Language StateLanguage;

    public Language StatusLanguage;

    private bool online;
    private DateTime serverTime;

    public RectTransform LoadingStripes;
    private float loadingStripesTimer;

    private bool animateBar;

    public GameObject PanelRestore;

    protected override void InitializeCustom() { }

    private void Awake()
	{
		base.Awake ();

        check = new ConnectionCheck();
        result = new ConnectionResult();

        result.OnStep += LoadStateRefresh;
        result.OnSucceeded += LoadSucceeded;
        result.OnFailed += LoadFailed;
        check.OnCheckStep += ConnectionStateRefresh;
        check.OnAvailable += ConnectionSucceeded;
        check.OnFailed += ConnectionFailed;
        RetryPanel.GetComponentInChildren<Button>(true).onClick.AddListener(CheckForConnection);

        // The restore-purchases panel stays visible only on iPhone.
        if(Application.platform != RuntimePlatform.IPhonePlayer)
        {
            PanelRestore.SetActive(false);
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            RestorePurchases();
        }
    }

    public void Check()
	{
        CheckForConnection();
        
        RetryPanel.gameObject.SetActive(false);

		GameController.Instance.OnGameTick += RefreshStart;
	}

	public override void TriggerOpen()
	{
		Open();

        Check();
    }

	public override void TriggerClose()
	{
		Close();
	}

    public void CheckForConnection()
    {
        // isChecking blocks a second check coroutine while one runs. A failure or a successful
        // load clears it.
        if (!isChecking)
        {
            StartCoroutine(check.CheckConnection(utcTimeIP, 3, 0.1f));

			RetryPanel.gameObject.SetActive(false);
			isChecking = true;
		}
    }

    private void ConnectionFailed()
    {
        StateLanguage.SetIdentifier("connectionState_Failed");

        // Stops any running check or download coroutine on this screen before the retry panel
        // appears.
        StopAllCoroutines();
        online = false;

        // The local UTC clock is kept as a fallback, so StartGame still has a time to pass when
        // offline.
        serverTime = DateTime.UtcNow;

        RetryPanel.gameObject.SetActive(true);
        
        isChecking = false;
    }

    private void ConnectionSucceeded()
    {
        StateLanguage.SetIdentifier("connectionState_Succeeded");

        // This also ends the reachability coroutine that raised the event, before the time
        // download starts.
        StopAllCoroutines();
        
        StartCoroutine(result.GetContent(utcTimeURL, 15, 0.1f));

        // Updates the start panel without waiting for a tick. isChecking is still true here, so
        // the panel stays hidden.
        RefreshStart(0f);
    }

    private void LoadFailed(string result)
    {
        ConnectionFailed();
    }

    private void LoadSucceeded(string result)
    {
        StopAllCoroutines();

        State.gameObject.SetActive(false);
        StatusLanguage.SetIdentifier("welcome_Finished");


        online = true;

        isChecking = false;
        RetryPanel.gameObject.SetActive(false);
        // The downloaded text is parsed into serverTime and passed to GameController with online
        // set.
        serverTime = GameUtility.ParseTime(result);
        GameController.Instance.SetTime(serverTime, online);

        RefreshStart(0f);
    }

    private void ConnectionStateRefresh(int step = 0)
    {
        StateLanguage.SetIdentifier("connectionState_Connecting");
        // Appends step % 4 dots (0 to 3): step 5 gives one dot, step 7 gives three.
        State.text = State.text + "...".Substring(0, step % 4);

        // Marked as checking so the start panel stays hidden during these steps.
        isChecking = true;
    }

    private void LoadStateRefresh(int step = 0)
    {
        StateLanguage.SetIdentifier("connectionState_Calculating");
        State.text = State.text + "...".Substring(0, step % 4);

        isChecking = true;
    }

    public void RefreshStart(float delta)
    {
        // Both conditions are needed, because an initialized GameController is not enough while a
        // check or download is still running.
        bool isFinished = GameController.Instance.IsInitialized && !isChecking;

        StartPanel.SetActive(isFinished);

        animateBar = !isFinished;
    }

    public void StartGame()
    {
        // When online, the time was already set in LoadSucceeded, so only the offline fallback is
        // set here.
        if (!online)
        {
            GameController.Instance.SetTime(serverTime, online);
        }

		MenuController.Instance.CloseScreen (Screens.Welcome);
		MenuController.Instance.OpenScreen (Screens.City);

		// If the resources popup opens, GameController.StartGame is not called here.
		if (!ShowResources ())
		{
			GameController.Instance.StartGame ();
		}

		GameController.Instance.OnGameTick -= RefreshStart;
	}

	private bool ShowResources()
	{
		GameCurrencies[] gameCurrencies = { GameCurrencies.Gold, GameCurrencies.Stone, GameCurrencies.Wood, GameCurrencies.Gems };
		bool betterShow = false;

		foreach (GameCurrencies currency in gameCurrencies)
		{
			// The popup shows if any of the four currencies earns more than zero over
			// GameController.SecondsInBetween.
			betterShow |= GameResources.ResourcesEarned (currency, 
                GameController.Instance.SecondsInBetween, Data.ResourceRecieveFactor) > 0;
		}

		if (betterShow)
		{
			MenuController.Instance.ShowPopup (Popups.ReceiveResources);

			return true;
		}

		return false;
	}

    private void Update()
    {
        if(animateBar)
        {
            loadingStripesTimer += Time.deltaTime;

            // The stripes slide right from 0 to half their width over five seconds, then jump
            // back. At 2.5 s with a width of 400 they sit at x = 100.
            LoadingStripes.anchoredPosition = new Vector3(loadingStripesTimer / STRIPES_TIMER_MAX * LoadingStripes.rect.width / 2, 0, 0);

            if(loadingStripesTimer >= STRIPES_TIMER_MAX)
            {
                loadingStripesTimer = 0f;
            }
        }
    }

    public void RestorePurchases()
    {
        IPaymentModule paymentModule = ModuleManager.GetModule<IPaymentModule>();
        paymentModule.RestorePurchases();
    }
}
