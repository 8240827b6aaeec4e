/*
 * Payment popup that offers an unlock for either a single Price or an UnlockInformation with one
 * or more prices. Each Setup overload wires the caller's action and TriggerClose to the buttons,
 * shows one price panel per price and the matching status bar. Open subscribes Refresh and every
 * price panel to resource changes so affordability updates live, and Close removes those
 * listeners. Setup must run before Open.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class UIPopupPay : UIPopup {

    public Button Unlock, Cancel;

    public UIUnlockItem[] UnlockPrices;
    public UIStatusbar Statusbar { get; private set; }

    private UnityAction payAction;
    private UnlockInformation unlockInfo;
    private Price payInfo;

    public Language Title;

    protected override void InitializeCustom()
    {
        Statusbar = GetComponentInChildren<UIStatusbar>(true);
        if (Statusbar == null)
            throw new Exception("Unable to find statusbar! " + this);

        Unlock.name = "btn_PopupPaySubmit";
    }

    public void Setup(Price price, UnityAction action, bool showStatusbar = true)
    {
        payAction = action;
        payInfo = price;

        if (Unlock != null)
        {
            // Listeners are added on each Setup and removed only in Close, so calling Setup twice
            // without a Close would run payAction twice per click.
            Unlock.onClick.AddListener(payAction);
            Unlock.onClick.AddListener(TriggerClose);

            // Disabled when the price can't be bought. Refresh updates this while the popup is
            // open.
            Unlock.interactable = payInfo.CanBeBought;
		}

		if (Cancel != null)
			Cancel.onClick.AddListener(TriggerClose);

		for (int i = 0; i < UnlockPrices.Length; i++)
        {
            // A single price uses only the first panel, and the rest stay hidden.
            UnlockPrices[i].Show(i == 0 ? true : false);

            if (UnlockPrices[i].Visible)
                UnlockPrices[i].Setup(AssetController.Instance.GetCurrency(payInfo.Currency), payInfo.Currency, payInfo.Value);
        }

        Statusbar.gameObject.SetActive(showStatusbar);
        if (showStatusbar)
            Statusbar.Activate(true, false, false, payInfo.Currency, GameCurrencies.Default, false);
    }

	public void Setup(UnlockInformation info, UnityAction action, bool showStatusbar = true)
    {
        payAction = action;
        unlockInfo = info;

        if (Unlock != null)
        {
            Unlock.onClick.AddListener(payAction);
            Unlock.onClick.AddListener(TriggerClose);

            Unlock.interactable = info.CanBeBought();
		}

		if (Cancel != null)
			Cancel.onClick.AddListener(TriggerClose);

		for (int i = 0; i < UnlockPrices.Length; i++)
        {
            //Only show 2x panels when there are two prices, otherwise <=> 1x price
            UnlockPrices[i].Show(i < info.Prices.Count ? true : false);

            // Panels past the price count stay hidden, so Prices[i] is read only when i <
            // Prices.Count.
            if (UnlockPrices[i].Visible)
                UnlockPrices[i].Setup(AssetController.Instance.GetCurrency(unlockInfo.Prices[i].Currency), unlockInfo.Prices[i].Currency, unlockInfo.Prices[i].Price);
        }

        Statusbar.gameObject.SetActive(showStatusbar);
        if (showStatusbar)
        {
            // With more than two prices, the status bar shows only the first two currencies.
            if (unlockInfo.Prices.Count == 1)
                Statusbar.Activate(true, false, false, unlockInfo.Prices[0].Currency, GameCurrencies.Default, false);
            else
                Statusbar.Activate(true, true, false, unlockInfo.Prices[0].Currency, unlockInfo.Prices[1].Currency, false);
        }
    }

    public void SetTitle(string languageID)
    {
        if (Title != null)
        {
            Title.SetIdentifier(languageID);
        }
    }

    public void TriggerClose()
    {
        GetComponent<Animator>().Play("Close");

        Screens screen = MenuController.Instance.CurrentScreen;
        bool deactivateStatusbar = false;
        // The status bar stays on for the Items screen and the four clicker screens, and is turned
        // off on any other screen.
        deactivateStatusbar |= screen == Screens.Items;
        deactivateStatusbar |= screen == Screens.ClickerGold;
        deactivateStatusbar |= screen == Screens.ClickerStone;
        deactivateStatusbar |= screen == Screens.ClickerGems;
        deactivateStatusbar |= screen == Screens.ClickerWood;

        if (!deactivateStatusbar)
            Statusbar.Deactivate();
    }

    public override void Open()
    {
        base.Open();

        // Each Open must be paired with a Close, or these handlers stack up.
        GameResources.OnValueChanged += Refresh;
        for (int i = 0; i < UnlockPrices.Length; i++)
            GameResources.OnValueChanged += UnlockPrices[i].UpdateColor;
    }

    public override void Close()
    {
        base.Close();

        Unlock.onClick.RemoveListener(payAction);
        Unlock.onClick.RemoveListener(TriggerClose);

        Cancel.onClick.RemoveListener(TriggerClose);

        // Clearing unlockInfo makes Refresh fall back to payInfo unless the next Setup is the
        // UnlockInformation overload.
        unlockInfo = null;

        GameResources.OnValueChanged -= Refresh;
        for (int i = 0; i < UnlockPrices.Length; i++)
            GameResources.OnValueChanged -= UnlockPrices[i].UpdateColor;
    }

    /// <summary>
    /// Only for animation event trigger.
    /// </summary>
    public void PerformClose()
    {
        Close();
    }

    /// <summary>
    /// The parameters only match the OnValueChanged signature and are ignored. Affordability is
    /// checked again from unlockInfo when it is set, otherwise from payInfo.
    /// </summary>
    public void Refresh(double value = 0, GameCurrencies currency = GameCurrencies.Gold)
    {
        if (unlockInfo != null)
            Unlock.interactable = unlockInfo.CanBeBought();
        else
            Unlock.interactable = payInfo.CanBeBought;
    }
}
