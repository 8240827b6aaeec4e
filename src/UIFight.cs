/*
 * Fight screen that reacts to fight controller events once initialized. On fight start it enables
 * clicking and catapults, scrolls up or skips the scroll for automatic fights, prepares the fight
 * clicker and attaches the HUD. On abort it reverses these steps and scrolls back. During a
 * running fight, player clicks become attacks unless they land on a UI object not tagged as a
 * monster. The player's critical hits shake the scroller.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIFight : UIScreen
{
    Scroller scroller;

    public static UIFight Instance
    { get; private set; }

    public UIFightHUD HUD
    { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            // A second instance removes only this component and leaves its GameObject in place.
            Destroy(this);
        }
    }

    protected override void InitializeCustom()
    {
        scroller = GetComponentInChildren<Scroller>(true);
        if (scroller == null)
        {
            throw new Exception("Unable to find scroller! " + this);
        }
        HUD = GetComponentInChildren<UIFightHUD>(true);
        if (HUD == null)
        {
            throw new Exception("Unable to find HUD! " + this);
        }
    }

    void OnEnable()
    {
        // Subscribes only after InitializeCustom has found the scroller. If the screen is enabled
        // before initialization, nothing is subscribed until the next enable.
        if (IsInitialized)
        {
            FightController.Instance.OnStartBegan += Enable;
            FightController.Instance.OnEndBegan += RefreshHud;
            FightController.Instance.OnAbort += Disable;
            PlayerInputEvent.Click += TriggerClick;

            scroller.OnEnd += Actions.SkipTimer.Invoke;
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added has no effect, so unsubscribing every time is
        // harmless.
        FightController.Instance.OnStartBegan -= Enable;
        FightController.Instance.OnEndBegan -= RefreshHud;
        FightController.Instance.OnAbort -= Disable;
        PlayerInputEvent.Click -= TriggerClick;

        // The scroller is set in InitializeCustom, which may not have run yet.
        if (scroller != null)
        {
            scroller.OnEnd -= Actions.SkipTimer.Invoke;
        }
    }

    void Enable()
    {
        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
        CatapultController.Instance.ActivateCatapults(true);
        if (FightController.Instance.IsAutomaticNext == false)
        {
            scroller.ScrollToTop(.5f);
        }
        else
        {
            scroller.SkipScroll(.5f);    
        }
        ClickerController.Instance.FightClicker.InitializeEntities();
        ClickerController.Instance.FightClicker.InitializeData();

        // Added here and removed in Disable, so the shake listener lives only for the length of
        // the fight.
        ClickerController.Instance.FightClicker.CriticalHit += OnCriticalHit;
        HUD.SetActive(true);
        HUD.AttachOrRemove(true, ClickerController.Instance.FightClicker);
        ShowStatusbar();
    }

    void Disable()
    {
        ClickerController.Instance.FightClicker.SetClickingEnabled(false);
        CatapultController.Instance.ActivateCatapults(false);
        ClickerController.Instance.FightClicker.CriticalHit -= OnCriticalHit;
        HUD.SetActive(false);
        HUD.AttachOrRemove(false, ClickerController.Instance.FightClicker);
        // The scroll back is skipped while the reset popup is open.
        if (UIPopupReset.Instance == null || UIPopupReset.Instance.CurrentlyOpen == false)
        {
            scroller.ScrollTo(476f, .5f);
        }
        ShowStatusbar();
    }

    public void RefreshHud()
    {
        // Forces a refresh of both health bars when the end of the fight begins.
        HUD.RefreshHealthBars(ClickerController.Instance.FightClicker.Player, forceRefresh: true);
        HUD.RefreshHealthBars(ClickerController.Instance.FightClicker.Enemy, forceRefresh: true);
    }

    private void OnCriticalHit(Entity e)
    {
        // Only the player's critical hits shake the screen.
        if (e.Party != Parties.Player)
        {
            return;
        }
        scroller.Shake();
    }

    public void ShowStatusbar()
    {
        if (Statusbar != null)
        {
            // Shows the crystal currency during fights only if the statusbar is set to show then;
            // otherwise the statusbar is hidden.
            if (UIStatusbar.ShowDuringFight)
            {
                Statusbar.Activate(true, false, false, GameCurrencies.Crystal);
                Statusbar.Setup(this, GameCurrencies.Crystal);
            }
            else
            {
                Statusbar.Deactivate();
            }    
        }
    }

    void TriggerClick(Vector3 pos)
    {
        // Cases: a pointer not over UI clicks, and a pointer over UI with no raycast hit clicks. A
        // hit outside the UI layer, or one tagged monster, also clicks. Any other UI hit is
        // ignored.
        if (FightController.Instance.IsRunning && HUD.FadingIn)
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                GameObject g = UIRaycastExtension.Raycast(pos);
                if (g != null)
                {
                    if (IsOnUILayer(g) == false || g.tag == "monster")
                    {
                        Click();
                    }
                }
                else
                {
                    Click();
                }
            }
            else
            {
                Click();
            }
        }
    }

    void Click()
    {
        if (ClickerController.Instance.FightClicker != null)
        {
            ClickerController.Instance.FightClicker.PerformClick();    
        }
    }

    private static bool IsOnUILayer(GameObject g)
    {
        return g.layer == LayerMask.NameToLayer("UI");
    }

    public void OpenTrapShop()
    {
        MenuController.Instance.OpenScreen(Screens.TrapShop);
    }
    public void OpenItems()
    {
        MenuController.Instance.OpenScreen(Screens.Items);
    }
}
