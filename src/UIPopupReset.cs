/*
 * Runs the reset popup. Opening it scrolls the view to the crystal building, and when the Scroller
 * reports that the scroll has ended, the popup locks scrolling and plays its "Enable" animation.
 * The player can then pay the reset price. Paying fires the global reset, recomputes uncommitted
 * crystals from the starting level, and switches to a counter that runs the shown amount down to
 * zero while sparkles fly. Two seconds after the reset starts, the popup closes itself and starts
 * the reset fade overlay. Open subscribes to the Scroller and to resource changes, and Close
 * removes both subscriptions, so the two calls belong in pairs.
 */
using CraftClicker.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class UIPopupReset : UIPopup
{
    /// <summary>
    /// Set in Start, so it refers to the instance whose Start ran last.
    /// </summary>
    public static UIPopupReset Instance;
    /// <summary>
    /// Rebuilt on each Open from the first unlock price of the crystal building. CollectAndReset
    /// and the price colouring both read it.
    /// </summary>
    private Price resetPrice;

    public Scroller Scroller { get; private set; }
    public UIStatusbar Statusbar { get; private set; }
    public GameObject Crystal { get; private set; }
    public GameObject DefaultPanel;
    public GameObject InfoPanel;

    public GameObject ResetButton;
    public Text TextResetPrice;
    public Outline TextResetPriceOutline;

    public Text Description;

    public GameObject textContent;
    public GameObject textContentAlt;

    public GameObject panelCenter;

    public Animator Animator;
    
    private bool resetEnabled = false;
    private bool isPlaced = false;
    private bool triggeredOpen = false;

    /// <summary>
    /// Number of resets done so far, kept in PlayerPrefs under "ResetCount". Together with
    /// uncommitted crystals, it decides whether the reset controls are shown at all.
    /// </summary>
    private int resetCount;

    /// <summary>
    /// Uncommitted crystals captured when the popup opens. Both the description and the count-down
    /// start from this value.
    /// </summary>
    private float crystalAmount;
    /// <summary>
    /// Seconds since CollectAndReset started the reset. It drives the count-down, the sparkle
    /// window and the automatic close.
    /// </summary>
    private float timer;
    /// <summary>
    /// Counts down between sparkle bursts, and each burst adds half a second back.
    /// </summary>
    private float crystalTimer;

    public GameObject PanelContent;
    public GameObject PanelUncommitedCounter;
    public Text UncommitedCounter;

    private const float timerMax = 2f;

    public int CurrentCrystalCount
    {
        get
        {
            // Mathf.Lerp clamps its factor. With 100 crystals, the value is 50 at 0.75 seconds and
            // stays 0 from 1.5 seconds on.
            return (int)Mathf.Lerp(crystalAmount, 0, NormalizedTime);
        }
    }

    public float NormalizedTime
    {
        get
        {
            // The count-down takes 1.5 seconds, half a second less than timerMax, so the counter
            // rests at zero before the popup closes.
            return timer / 1.5f;
        }
    }
    public bool CurrentlyOpen;

    // Use this for initialization
    public void Start()
    {
        Instance = this;
        resetCount = PlayerPrefs.GetInt("ResetCount", 0);
    }

    protected override void InitializeCustom()
    {
        Statusbar = GetComponentInChildren<UIStatusbar>(true);
        if (Statusbar == null)
        {
            throw new Exception("Unable to find the statusbar! " + this);
        }
        Statusbar.GetComponent<RectTransform>().anchoredPosition =
        new Vector3(0, 335f);

        Crystal = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Crystal).gameObject;
        if (Crystal == null)
        {
            throw new Exception("Unable to find the crystal! " + this);
        }

        Scroller = FindObjectOfType<Scroller>();
        if (Scroller == null)
        {
            throw new Exception("Unable to find the Scroller! " + this);
        }
    }

    public override void Open()
    {
        // Runs first so that Statusbar, Crystal and Scroller exist before anything below uses
        // them.
        Initialize();

        if (IsInAnimation)
        {
            return;
        }

        AudioController.Instance.PlayAudioClip("resetEnter");
        PanelUncommitedCounter.SetActive(false);
        PanelContent.SetActive(true);
        DefaultPanel.SetActive(true);
        InfoPanel.SetActive(false);

        base.Open();

        PriceInformation priceInfo = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Crystal).Unlock.Prices.FirstOrDefault();
        resetPrice = new Price(priceInfo.Price, priceInfo.Currency);

        Statusbar.Activate(true, true, false, GameCurrencies.Crystal, GameCurrencies.Gold);

        isPlaced = false;
        triggeredOpen = false;
        // SetPlaced, hooked right after, only fires when this scroll ends. Until then, Update
        // neither plays the opening animation nor advances a reset.
        Scroller.ScrollTo(325F, 1F);
        Scroller.OnEnd += SetPlaced;

        SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Crystal).Parent = this;

        resetEnabled = false;
        crystalAmount = (float)GameResources.CrystalsUncommitted;

        // Re-enables buttons that an earlier reset disabled.
        foreach (Button b in gameObject.GetComponentsInChildren<Button>(true))
        {
            b.interactable = true;
        }

        DataCrystal.Instance.CalculateAdditiveBonus(GameResources.CrystalsUncommitted);
        Description.text = GameUtility.GetFormattedGameResource(crystalAmount);
        RefreshText();

        TextResetPrice.text = GameUtility.GetFormattedGameResource(resetPrice.Value);
        // Colours the price at once, as if gold had just changed. Afterwards the OnValueChanged
        // subscription keeps the colour current.
        UpdateResetPriceText(GameResources.Gold, GameCurrencies.Gold);

        GameResources.OnValueChanged += UpdateResetPriceText;
        CurrentlyOpen = true;
    }

    public override void Close()
    {
        // The statusbar stays up while a fight is active.
        if (!FightController.Instance.IsActive && Statusbar != null)
        {
            Statusbar.Deactivate();
        }

        Scroller.OnEnd -= SetPlaced;
        Scroller.LockScroll(false);
        GameResources.OnValueChanged -= UpdateResetPriceText;

        // Shows the crystal again in case ShowInfo hid it.
        Crystal.SetActive(true);
        base.Close();
        CurrentlyOpen = false;
    }

    /// <summary>
    /// Before a reset, shows the total captured at Open. During a reset, updates the counter panel
    /// with the running count-down value.
    /// </summary>
    private void RefreshText()
    {
        if (resetEnabled)
        {
            UncommitedCounter.text = GameUtility.GetFormattedGameResource(CurrentCrystalCount);
        }
        else
        {
            Description.text = GameUtility.GetFormattedGameResource(crystalAmount);
        }
    }

    public void ShowInfo()
    {
        DefaultPanel.SetActive(false);
        InfoPanel.SetActive(true);

        double crystals = GameResources.CrystalsCommitted + GameResources.CrystalsUncommitted;
        // Shows total crystals times ten as a rounded percent, so 12.34 crystals become "123%".
        InfoPanel.GetComponentInChildren<Language>(true).Format(Math.Round(crystals * 10) + "%");

        // The crystal stays hidden while the info panel is up. HideInfo and Close show it again.
        Crystal.SetActive(false);
    }

    public void HideInfo()
    {
        DefaultPanel.SetActive(true);
        InfoPanel.SetActive(false);
        Crystal.SetActive(true);
    }

    public void InitiateClose()
    {
        // Ignored while another animation runs.
        if (IsInAnimation)
        {
            return;
        }

        Animator.Play("Disable");
    }

    public void EnableCrystal()
    {
        Crystal.SetActive(true);
    }

    public void CollectAndReset()
    {
        // Nothing happens unless the reset price can be paid.
        if (resetPrice.CanBeBought)
        {
            timer = 0;
            resetEnabled = true;
            crystalTimer = 0;

            // Every button, inactive ones included, is greyed out and made non-interactive, so
            // nothing can be pressed while the reset runs.
            foreach (Button b in gameObject.GetComponentsInChildren<Button>(true))
            {
                ColorBlock colors = b.colors;
                colors.disabledColor = GameUtility.ParseColor(195, 195, 195, 255);
                b.colors = colors;
                b.interactable = false;
            }

            Actions.Reset.Invoke();

            // Saved at once, so the count survives a restart.
            resetCount++;
            PlayerPrefs.SetInt("ResetCount", resetCount);

            // This local shadows the crystalAmount field. The field keeps the value captured at
            // Open, which the count-down shows, while this sum becomes the new uncommitted total.
            double crystalAmount = 0;
            var crystalBonus = Values.Upgrade(ValueMediators.Player, Data.UpgradeTypes.CrystalShopIncreaseCrystals, GameCurrencies.Default);
            // Sums crystals for each level below the starting level. With LevelStart 3, levels 0,
            // 1 and 2 are added, each with the player's crystal shop bonus.
            for (int i = 0; i < FightController.Instance.LevelStart; i++)
                crystalAmount += DataCrystal.GetCrystalsForLevel(i, crystalBonus);
            GameResources.CrystalsUncommitted = crystalAmount;

            PanelContent.SetActive(false);
            PanelUncommitedCounter.SetActive(true);

            Crystal.GetComponent<BuildingCrystal>().StartResetAnimation();
        }
    }

    void Update()
    {
        // Everything except the visibility toggles at the end waits for the scroll to the crystal
        // to finish.
        if (isPlaced)
        {
            if (!triggeredOpen)
            {
                // "Enable" is retried each frame until no animation is running, then played once.
                if (!IsInAnimation)
                {
                    Animator.Play("Enable");
                    triggeredOpen = true;
                }
            }            

            if (resetEnabled)
            {
                timer += Time.deltaTime;

                RefreshText();

                crystalTimer -= Time.deltaTime;
                // Sparkle bursts come about every half second while the count-down runs, roughly
                // three in all.
                if (crystalTimer <= 0 && timer < 1.5f)
                {
                    GenerateCrystals();
                    crystalTimer += 0.5f;
                }

                // After two seconds, the popup closes and hands over to the reset fade.
                if (timer > timerMax)
                {
                    Close();
                    UIOverlayResetFade.Instance.FadeIn();
                }
            }
        }

        // Runs every frame, open or not. The reset controls are hidden, and the alternate text
        // shown, only for a player who has no uncommitted crystals and has never reset.
        var noCrystals = GameResources.CrystalsUncommitted <= 0 && resetCount <= 0;
        ResetButton.SetActive(!noCrystals);
        panelCenter.SetActive(!noCrystals);
        textContent.SetActive(!noCrystals);
        textContentAlt.SetActive(noCrystals);
    }

    private void SetPlaced()
    {
        // Handler for the end of the scroll. Locking keeps the view where ScrollTo left it.
        isPlaced = true;
        Scroller.LockScroll(true);
    }

    private void GenerateCrystals()
    {
        // Random.Range with int bounds excludes the top, and the bound is drawn again on every
        // loop check, so a burst has four to six sparkles.
        for (int i = 0; i < UnityEngine.Random.Range(4, 7); i++)
        {
            // Each sparkle flies from near (-24, 200) to near (-310, 590). One random factor is
            // applied to both x and y, so each end shifts up to 32 units along a diagonal.
            UISparcles.Instance.InstantSparcle(new UISparcles.SparcleInfo(null, new Vector2(-24, 200) + (Vector2.one * UnityEngine.Random.Range(-1f, 1f)) * 32,
                                                                    new Vector2(-310, 590) + (Vector2.one * UnityEngine.Random.Range(-1f, 1f)) * 32,
                                                                                            GameCurrencies.Crystal));
        }
    }

    private void UpdateResetPriceText(double d, GameCurrencies currency)
    {
        // Only gold changes recolour the price, and CanBeBought is asked again rather than using
        // the new amount.
        if (currency == GameCurrencies.Gold)
        {
            bool sufficient = resetPrice.CanBeBought;

            TextResetPrice.color = sufficient ? Colors.SufficientResources : Colors.InsufficientResources;
            TextResetPriceOutline.effectColor = sufficient ? Colors.SufficientResourcesOutlineBlue : Colors.InsufficientResourcesOutline;
        }
    }
}
