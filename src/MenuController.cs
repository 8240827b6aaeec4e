/*
 * Acts as the scene-wide singleton for screen, popup, overlay and notification changes. It looks
 * each one up through its own controller and plays the matching sounds and music. GameController
 * polls Initialize, which runs the PrefabHolder list, through its readiness check. Update opens
 * the City and Welcome screens once ScreenController is ready, and times a one-off quick-upgrade
 * help that appears the next time the city becomes the active screen. CurrentScreen tracks the
 * last opened screen, and the help screen replaces it for a while.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour, IInitializable
{
	public static MenuController Instance
	{
		get;
		private set;
	}
	public delegate void PopupEvent(bool popupActive);
	/// <summary>
	/// Public delegate fields rather than events; ShowPopup raises OnPopupOpen with true.
	/// </summary>
	public PopupEvent OnPopupOpen, OnPopupClose;
	public UIErrorOverlay Error
	{
		get
		{
			// Searched in the scene on every access, not cached.
			return FindObjectOfType<UIErrorOverlay>();
		}
	}
	public bool IsInitialized
	{
		get;
		set;
	}
	public UIPopup ActivePopup
	{
		get;
		set;
	}
	public Screens CurrentScreen
	{
		get;
		private set;
	}
	public PrefabHolder[] ToInitialize;

	public void Initialize()
	{
		// Once every holder is ready this does nothing. Until then each call retries all holders,
		// and a single holder that is not ready keeps IsInitialized false.
		if (!IsInitialized)
		{
			IsInitialized = true;
			foreach (PrefabHolder ph in ToInitialize)
			{
				ph.Initialize();
				IsInitialized &= ph.IsInitialized;
			}
		}
	}
	#region screen actions

	/// <summary>
	/// Seconds to wait after ScreenController is ready before the first screens open; at 0.0015
	/// this usually runs out on the first such frame.
	/// </summary>
	private float enableTimer = 0.0015f;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(this);
		}
		// A missing key counts as needed; only the exact string "True" turns the help on.
		QuickUpgradeHelpNeeded = PlayerPrefs.GetString("QuickUpgradeHelpNeeded", "True") == "True" ? true : false;
	}

	private bool QuickUpgradeHelpNeeded;
	private float QuickUpgradeHelpTimer;
	private bool ShowQuickUpgradeHelp;
	/// <summary>
	/// Separate from IsInitialized: it marks that the first screens have been opened.
	/// </summary>
	private bool isInitialized;
    /// <summary>
    /// Screen shown before help opened; HideHelp restores it.
    /// </summary>
    private Screens helpSource;

	void Update()
    {
        if (!isInitialized && ScreenController.Instance.IsInitialized)
        {
            enableTimer -= Time.deltaTime;
            if (enableTimer <= 0)
            {
                // The city opens first, so Welcome, opened last, becomes the current screen.
                OpenScreen(Screens.City);
                OpenScreen(Screens.Welcome);
                CurrentScreen = Screens.Welcome;
                isInitialized = true;
            }
        }

        // The help timer runs only after at least one reset and while the help is still needed.
        // After 300 seconds of this, the help is queued for the next time the city opens as
        // active.
        if (this.QuickUpgradeHelpNeeded && BuildingUnlockController.Instance.ResetCount > 0)
        {
            QuickUpgradeHelpTimer += Time.deltaTime;
            if (QuickUpgradeHelpTimer > 300)
            {
                ShowQuickUpgradeHelp = true;

            }
        }
    }

    public void ShowHelp(string helpItem)
    {
        // Remembered before OpenScreen changes CurrentScreen.
        helpSource = CurrentScreen;
        (ScreenController.Instance.Get(Screens.Help) as UIScreenHelp).ShowHelp(helpItem);
        OpenScreen(Screens.Help);
    }

    public void HideHelp()
    {
        CloseScreen(Screens.Help);
        CurrentScreen = helpSource;
    }

	public void OpenScreen(Screens screen)
	{
		UIScreen uiscreen = ScreenController.Instance.Get(screen);

		// A missing screen or None skips activation but still runs the city, navigation bar and
		// menu steps below.
		if (uiscreen != null && screen != Screens.None)
		{
			if (screen != Screens.Welcome && screen != Screens.Pause)
			{
				AudioController.Instance.PlayAudioClip("screenOpen" + uiscreen.Identifier.ToString());				
			}
			uiscreen.IsActive = true;
			uiscreen.TriggerOpen();
		}

		// Set before the city is re-triggered, so a help screen the city opens stays current.
		CurrentScreen = screen;
		// The city is triggered again for every screen except the dungeon, and is active only when
		// the city itself is opened; e.g. ClickerGold leaves it inactive.
		if (screen != Screens.Dungeon)
		{
			OpenCity(screen == Screens.City);
		}

		// Clicker screens stop the music and update the navigation bar; any other screen closes
		// the bar.
		if (IsClickerScreen(screen))
		{
			AudioController.Instance.StopMusic();
			UIQuickNavigationBar.Instance.OpenScreen(screen);
		}
		else if (UIQuickNavigationBar.Instance != null)
		{
			UIQuickNavigationBar.Instance.Close();
		}
		UIMenu.Instance.Close();

		if (screen == Screens.None)
		{
			// Check for rating first. If no rating is to be shown, attempt to show ad.
			if (!UIScreenRating.Instance.ShowRating()) {
				// Another check to ensure that more than 30 seconds have passed since the rating was last shown.
				if (UIScreenRating.Instance.TimeSinceLastShown > 30) {
					AdHandler.Display();
				}
			}
		}
	}

	public void CloseScreen(Screens screen)
	{
		// Leaving a clicker screen restarts the village music that OpenScreen stopped.
		if (IsClickerScreen(screen))
		{
			AudioController.Instance.PlayMusic("musicVillage");
		}
		AudioController.Instance.PlayAudioClip("screenClose");

		UIScreen uiscreen = ScreenController.Instance.Get(screen);
		uiscreen.IsActive = false;
		uiscreen.TriggerClose();
	}

	public void SwitchScreen(Screens close, Screens open)
	{
		bool shalllistbeopened = false;
		
		UIScreen uiClose = ScreenController.Instance.Get(close);
		UIScreen uiOpen = ScreenController.Instance.Get(open);
		
		// The list's open state carries over only when both screens are clicker screens.
		if(uiClose is UIScreenClicker && uiOpen is UIScreenClicker)
		{
			shalllistbeopened = ((UIScreenClicker)uiClose).IsListActive;
		}
		
		CloseScreen (close);
		OpenScreen (open);
		if(shalllistbeopened)
		{
			((UIScreenClicker)uiOpen).ShallListBeOpened = true;
		}

		// Set after OpenScreen, so CurrentScreen ends as open even if OpenCity switched to help.
		CurrentScreen = open;
    }

	private bool IsClickerScreen(Screens screen)
	{
		return screen == Screens.ClickerGold ||
			screen == Screens.ClickerStone ||
			screen == Screens.ClickerWood ||
			screen == Screens.ClickerGems;
	}

	#region ValueChanged
	private void OpenCity(bool asActive)
	{
		UIScreen city = ScreenController.Instance.Get(Screens.City);
		city.IsActive = asActive;
		city.TriggerOpen();

		// The queued quick-upgrade help appears once, then is turned off and the choice is stored.
		if (asActive && ShowQuickUpgradeHelp)
		{
			this.ShowHelp("QuickUpgrade");
			this.DisableQuickUpgradeHelp();
		}
	}

	public void DisableQuickUpgradeHelp()
	{
		// Stored as "False" so that Awake keeps the help off in later sessions.
		PlayerPrefs.SetString("QuickUpgradeHelpNeeded", "False");
		QuickUpgradeHelpNeeded = false;
		ShowQuickUpgradeHelp = false;
	}
	#endregion
	#endregion

	#region overlay / error actions
	public void ShowPause()
	{
		OpenScreen(Screens.Pause);
	}

	public void HidePause()
	{
		CloseScreen(Screens.Pause);
	}

	public void ShowOverlay(Overlays type)
	{
		OverlayController.Instance.Get(type).Enable(true);
	}

	public void ShowError(string message)
	{
		Error.Show(message);
	}
	#endregion

	#region popup actions



	public UIPopup ShowPopup(Popups popup)
	{
		UIPopup p = PopupController.Instance.Get(popup);
		p.Open();
		// Recorded so that Back or Escape in GameController can close it.
		ActivePopup = p;

		if (OnPopupOpen != null)
		{
			OnPopupOpen(true);
		}

		return p;
	}

	public UIPopupQuestion ShowQuestionPopup()
	{
		// Returns null when the Confirm popup is not a UIPopupQuestion, because of the as-cast.
		return ShowPopup(Popups.Confirm) as UIPopupQuestion;
	}
	#endregion

	#region notification actions
	public UINotification ShowNotification(Notifications type)
	{
		UINotification notification = NotificationController.Instance.Get(type);
		notification.Show();
		return notification;
	}
	#endregion

}
