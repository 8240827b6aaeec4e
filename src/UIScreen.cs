/*
 * Base for screens. Each screen registers with ScreenController in Awake under its Identifier, and
 * every screen except Welcome starts hidden. Initialize runs once, setting up the statusbar and
 * then the subclass's InitializeCustom. Open and Close toggle the object and raise OnOpen and
 * OnClose. One static upgrade count is shared by all screens, where 0 means upgrade to the
 * maximum.
 */
using System;
using UnityEngine;
using CraftClicker.Tutorial;

// COMPONENT used on each gameobject that is part of a screen
// => ListScreen
// (indirect) => ListItem
// => CraftingScreen
// => CraftingSection
[RequireComponent(typeof(CanvasGroup))]
public abstract class UIScreen : MonoBehaviour, IInitializable
{
    public delegate void ScreenDelegate(Screens screen);
    public delegate void UpgradeDelegate(int count);

    public ScreenDelegate OnOpen;
    public ScreenDelegate OnClose;

    /// <summary>
    /// Static, so setting it through any screen changes it for all.
    /// </summary>
    private static int upgradeTimes = 1;
    public static UpgradeDelegate OnUpgradeTimesChanged;

    public Screens Identifier;

    public bool IsActive { get; set; }
    public UIStatusbar Statusbar { get; private set; }
    public bool IsInitialized { get; set; }

    public int UpgradeTimes
    {
        // Unlike UpgradeTimesCount, this setter also refreshes the screen it is called on.
        set
        {
            upgradeTimes = value;

            if (OnUpgradeTimesChanged != null)
                OnUpgradeTimesChanged(upgradeTimes);

            RefreshContent();
        }
    }

    public static int UpgradeTimesCount
    {
        get { return upgradeTimes; }
        set
        {
            upgradeTimes = value;

            if (OnUpgradeTimesChanged != null)
                OnUpgradeTimesChanged(upgradeTimes);
        }
    }

    public bool UpgradeToMaximum
    {
        get { return upgradeTimes == 0; }
    }

    public bool HasStatusbar = true;

    protected virtual void Awake()
    {
        ScreenController.Instance.Add(Identifier, this);

        // If not welcome, disable this gameobject (screen can be found via screen controller).
        if (Identifier != Screens.Welcome)
            gameObject.SetActive(false);
    }

    public void Exit()
    {
        // Exit is blocked while the current tutorial step locks the player to this screen.
        if (TutorialController.Instance.Current != null && TutorialController.Instance.Current.LockToScreen)
            return;

        MenuController.Instance.CloseScreen(Identifier);
        MenuController.Instance.OpenScreen(Screens.City);
    }

    public virtual void TriggerOpen()
    {
        Open();

        Animator anim = GetComponent<Animator>();
        if (anim != null)
            anim.Play("Open");
    }

    public virtual void TriggerClose()
    {
        // Only plays the Close animation and doesn't call Close.
        Animator anim = GetComponent<Animator>();
        if (anim != null)
            anim.Play("Close");
    }

    protected virtual void Open()
    {
        gameObject.SetActive(true);

        if (OnOpen != null)
            OnOpen(Identifier);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);

        if (OnClose != null)
            OnClose(Identifier);
    }

    protected virtual void RefreshContent()
    {
    }

    public void Initialize()
    {
        // An exception is logged rather than thrown and leaves IsInitialized false, so the next
        // call retries from the start.
        if (!IsInitialized)
        {
            try
            {
                InitializeBase();
                InitializeCustom();
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                IsInitialized = false;
            }
        }
    }

    protected void InitializeBase()
    {
        // With HasStatusbar off, no statusbar is looked for and Statusbar stays null.
        if (HasStatusbar)
        {
            if (Statusbar == null)
            {
                // The search includes inactive children, since screens other than Welcome are
                // deactivated in Awake.
                Statusbar = GetComponentInChildren<UIStatusbar>(true);
                if (Statusbar == null)
                    throw new Exception("Unable to find Statusbar! " + this);
            }

            if (!Statusbar.IsInitialized)
            {
                Statusbar.Initialize();
            }

            if (!Statusbar.IsInitialized)
                throw new Exception("Unable to initialize the statusbar! " + this);
        }
    }

    protected abstract void InitializeCustom();
}
