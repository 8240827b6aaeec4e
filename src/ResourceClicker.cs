using System;

/// <summary>
/// Resource clicker implementation
/// </summary>
public class ResourceClicker : Clicker
{
    public delegate void FillEvent(int filledTimes);

    public FillEvent OnFilled;

    private double ppcCounter;
    private double ppcValue;

    private double currentCalculatedPoints;

    public Data associatedData;

    private float resetAverageTimer = 0.25f;

    public ResourceClicker(GameCurrencies producedCurrency)
    {
        ProducedCurrency = producedCurrency;
    }

    /// <summary>
    /// Gets the resource this clicker produces
    /// </summary>
    public GameCurrencies ProducedCurrency { get; private set; }

    /// <summary>
    /// Gets the current percent of crystal bonus
    /// </summary>
    public double Bonus
    {
        // Only gold receives the crystal bonus; every other currency uses a factor of 1.
        get { return ProducedCurrency == GameCurrencies.Gold ? DataCrystal.Instance.AbsoluteBonus : 1.0f; }
    }

    /// <summary>
    /// Gets the amount of currency that has been accumulated
    /// </summary>
    public double PointsCurrent
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the amount of currency till the bar has been filled
    /// </summary>
    public double PointsPerFillbar
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets a value between 0 and 1 of how much currency has been accumulated
    /// </summary>
    public double NormalizedPointsCurrent
    {
        // Has no guard for a PointsPerFillbar of zero.
        get { return PointsCurrent/PointsPerFillbar; }
    }

    /// <summary>
    /// Gets the currency per second
    /// </summary>
    public double PointsPerSecond
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the points clicked
    /// </summary>
    public double PointsPerClick
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the reward of the fillbar
    /// </summary>
    public double Reward
    {
        get;
        private set;
    }


    /// <summary>
    /// Gets a value indicating whether the normalized fill speed is at least one
    /// </summary>
    public bool IsSkipping
    {
        get { return this.NormalizedFillSpeed >= 1f; }
    }

    public float NormalizedFillSpeed
    {
        // Normalized against two bars per second, so 1 means the bar fills at least twice each
        // second, for example 20 points per second with a 10 point bar.
        get { return (float)(this.AveragePPS / (PointsPerFillbar * 2)); }
    }

    public double AveragePPS
    {
        get { return PointsPerSecond; }
    }

    public double AveragePPC
    {
        get { return ppcCounter > 0 ? ppcValue/ppcCounter : 0; }
    }

    public bool FilledByPPC
    {
        get;
        private set;
    }

    public GameCurrencies RewardType
    {
        get;
        private set;
    }

    public float ResetAverageTimer
    {
        get { return resetAverageTimer; }
        private set { resetAverageTimer = value; }
    }

    /// <summary>
    /// Enables the clickdrive which produces the given type of currency whenever it is filled
    /// </summary>
    /// <param name="producedCurrency">Produced currency</param>
    public void EnableDrive(GameCurrencies producedCurrency)
    {
        EnableDrive();
        RewardType = producedCurrency;

        Building assoBuilding = null;

        // A currency that no building produces already throws in GetBuildingProducingCurrency,
        // before the explicit exception below.
        assoBuilding = SBuildingsContainer.Instance.GetBuildingProducingCurrency(producedCurrency);

        associatedData = assoBuilding.BuildingData;

        if (assoBuilding != null)
        {
            assoBuilding.OnClickerChanged += RefreshDrive;

            GameResources.OnValueChanged += OnCurrencyChange;

            // Values are calculated before drive is enabled again, so the first tick uses current
            // rates.
            RefreshValues();

            EnableDrive();
        }
        else
        {
            throw new Exception("Unable to initialize drive because there isn't any building for the given reward type! " + producedCurrency);
        }

        ResetAverage();
    }

    public void ResetAverage()
    {
        ppcCounter = 0;
        ppcValue = 0;
    }

    /// <summary>
    /// Calls refresh on drives
    /// </summary>
    /// <param name="d">The data for some value that may have changed</param>
    public void RefreshDrive(Data d)
    {
        if (d.Equals(associatedData))
            RefreshValues();
    }

    /// <summary>
    /// Sets the yield and points required to proceed
    /// </summary>
    public void RefreshValues()
    {
        //Calculate values using the Values.cs and associatedData stored in the object

        PointsPerClick = Values.Upgrade(ValueMediators.Player, associatedData, Data.UpgradeTypes.ClickerPPC, ProducedCurrency);
        PointsPerSecond = Values.Upgrade(ValueMediators.Player, associatedData, Data.UpgradeTypes.ClickerPPS, ProducedCurrency);
        PointsPerFillbar = Values.Upgrade(ValueMediators.Player, associatedData, Data.UpgradeTypes.ClickerPPF, ProducedCurrency);
        Reward = Values.Upgrade(ValueMediators.Player, associatedData, Data.UpgradeTypes.ClickerReward, ProducedCurrency);

        ResetAverage();

        if (OnValueChanged != null)
            OnValueChanged(NormalizedPointsCurrent);
    }

    public void OnCurrencyChange(double value, GameCurrencies currency)
    {
        // Only a change in crystals triggers a recalculation, because the bonus depends on them.
        if (currency == GameCurrencies.Crystal)
            RefreshValues();
    }

    public override void Initialize()
    {
        try
        {
            GameController.Instance.OnGameTick -= PerformTick;
            GameController.Instance.OnGameTick += PerformTick;
            GameController.Instance.OnBulletTick -= PerformTick;
            GameController.Instance.OnBulletTick += PerformTick;

            EnableDrive(ProducedCurrency);

            IsInitialized = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            IsInitialized = false;
        }
    }

    /// <summary>
    /// Handles click logic
    /// </summary>
    public override void PerformClick()
    {
        // Returns only when drive and clicking are both off; either one alone lets the click
        // through.
        if (!IsInDrive && !IsClickingEnabled)
            return;

        ResetAverageTimer = 0.25f;

        currentCalculatedPoints = PointsPerClick;

        PointsCurrent += currentCalculatedPoints;
        ppcValue += currentCalculatedPoints;
        ppcCounter++;

        FilledByPPC = true;

        if (PointsCurrent >= PointsPerFillbar)
        {
            // Several bars can fill at once, for example 25 points on a 10 point bar gives 2
            // rewards and leaves 5.
            var filledTimes = (int) Math.Floor(PointsCurrent/PointsPerFillbar);
            GameResources.Add(Reward*filledTimes, RewardType, suppressAudio: false);
            PointsCurrent -= PointsPerFillbar*filledTimes;

            if (OnFilled != null)
                OnFilled(filledTimes);

            FilledByPPC = false;
        }

        if (OnValueChanged != null)
            OnValueChanged(NormalizedPointsCurrent);
    }

    /// <summary>
    /// Handles game tick logic. If the clicker is able to produce its currency, it does so
    /// </summary>
    /// <param name="deltaTime">Time progressed since last tick</param>
    public override void PerformTick(float deltaTime)
    {
        // Has no IsInDrive check; it runs on both the game tick and the bullet tick.
        if (PointsPerSecond <= 0)
            return;

        PointsCurrent += PointsPerSecond*deltaTime;

        if (PointsCurrent >= PointsPerFillbar)
        {
            var filledTimes = (int) Math.Floor(PointsCurrent/PointsPerFillbar);

            // The currency sound plays only while its own clicker screen is open and is
            // suppressed on every other screen.
            var suppressAudio = MenuController.Instance.CurrentScreen != Screens.ClickerGold || ProducedCurrency != GameCurrencies.Gold;
            suppressAudio = suppressAudio && (MenuController.Instance.CurrentScreen != Screens.ClickerStone || ProducedCurrency != GameCurrencies.Stone);
            suppressAudio = suppressAudio && (MenuController.Instance.CurrentScreen != Screens.ClickerWood || ProducedCurrency != GameCurrencies.Wood);
            suppressAudio = suppressAudio && (MenuController.Instance.CurrentScreen != Screens.ClickerGems || ProducedCurrency != GameCurrencies.Gems);

            GameResources.Add(Reward*filledTimes, RewardType, suppressAudio: suppressAudio);
            PointsCurrent -= PointsPerFillbar*filledTimes;

            if (OnFilled != null)
                OnFilled(filledTimes);

            FilledByPPC = false;
        }

        if (OnValueChanged != null)
            OnValueChanged(NormalizedPointsCurrent);
    }

    public double GetRewardForSeconds(int seconds)
    {
        // Reward for passive production over the given seconds, counting fractional bars, for
        // example 60 s at 2 pts/s with a 10 point bar and reward 5 gives 60.
        return (seconds*PointsPerSecond/PointsPerFillbar)*Reward;
    }

    public override void Reset()
    {
        // Calls Clicker.Reset() method
        base.Reset();

        PointsCurrent = 0;

        ResetAverage();

        // Resets the associated building data as well as this clicker's progress.
        associatedData.SoftReset();
    }

    public override string ToString()
    {
        return GetType().Name + "(" + ProducedCurrency + ")";
    }
}
