/*
 * Drives a notification panel that slides in, waits and slides out, tracked by two flags. Show
 * sets isMoving and fires MoveIn. OnAnimationEnd then marks the panel as moved in and starts a
 * two-second timer, and Update fires MoveOut when the timer runs out. OnAnimationStart runs the
 * Lose or Win action and hides the object. A button press skips straight to MoveOut with the
 * action suppressed and also calls Actions.BackToFight.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour, IInitializable
{
    public Notifications Identifier;

    public bool IsInitialized { get; set; }
    public bool HasMovedIn { get; private set; }
    
    private bool isMoving;

    private float timer;

    public GameObject PanelWin;
    public GameObject PanelWinCrystals;

    public Text textWinCrystalCount;

    private bool performActions = true;

    private void Awake()
    {
        // Registration happens before deactivation, so the controller holds the panel while it is
        // hidden.
        NotificationController.Instance.Add(Identifier, this);

        gameObject.SetActive(false);
    }

    private void Update()
    {
        if(HasMovedIn && !isMoving)
        {
            timer -= Time.deltaTime;

            if(timer <= 0)
            {
                GetComponent<Animator>().SetTrigger("MoveOut");
                isMoving = true;
            }
        }
    }

    public void Initialize()
    {
		// If InitializeCustom throws, the exception is only logged and IsInitialized stays false,
		// so a later call tries again.
		if (!IsInitialized)
		{
			try
			{
				InitializeCustom();
				IsInitialized = true;
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
			}
		}
	}

	public virtual void Show()
    {
        performActions = true;
        HasMovedIn = false;
        isMoving = true;

        gameObject.SetActive(true);

        if (Identifier == Notifications.Win)
        {
            // Crystals are computed for the level one below LevelCurrent. Any positive count
            // switches to the crystal panel and prints the number.
            double crystals = DataCrystal.GetCrystalsForLevel(FightController.Instance.LevelCurrent - 1, ValueMediators.Player.GetBonusCrystals());
            if (crystals > 0)
            {
                PanelWin.SetActive(false);
                PanelWinCrystals.SetActive(true);
                textWinCrystalCount.text = crystals.ToString();
            }
            else
            {
                PanelWinCrystals.SetActive(false);
                PanelWin.SetActive(true);
            }
        }

        GetComponent<Animator>().SetTrigger("MoveIn");
    }

    public void OnAnimationStart()
    {
        // Acts only in the moving-out state (moving after having moved in), so a call during
        // MoveIn does nothing.
        if (isMoving && HasMovedIn)
        {
            if (performActions)
            {
				switch (Identifier)
				{
					case Notifications.Lose:
						Actions.FightAbort();
						break;

					case Notifications.Win:
						Actions.SkipTimer();
						break;
				}
			}
            
            HasMovedIn = false;
            gameObject.SetActive(false);
            isMoving = false;
        }
    }

    public void OnAnimationEnd()
    {
        if (isMoving && !HasMovedIn)
        {
            // The panel stays up for two seconds before Update triggers MoveOut.
            timer = 2;
            HasMovedIn = true;
            isMoving = false;
        }
    }

    protected virtual void InitializeCustom()
	{
		UnityEngine.Events.UnityAction action = () =>
		{
            // Clearing performActions makes the following hide skip FightAbort or SkipTimer.
            // HasMovedIn is set so OnAnimationStart's condition holds even if the panel was still
            // sliding in.
            performActions = false;
            HasMovedIn = true;
            GetComponent<Animator>().SetTrigger("MoveOut");
            isMoving = true;
        };

		foreach (Button button in transform.GetChild(0).GetComponentsInChildren<Button>())
		{
			// Removing listeners first stops repeated setup from stacking duplicate handlers on
			// each button under child 0.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(action);
			button.onClick.AddListener(Actions.BackToFight);
		}
	}
}
