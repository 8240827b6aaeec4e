/*
 * Victory overlay that pays out the crystal reward for the previous level. Enable computes the
 * reward, sends sparkles toward a fixed destination, activates the crystal status bar and
 * subscribes Tick to the game tick. Tick first grows the reward box to full size. Once StartTimer
 * is called, it drains the shown reward into GameResources.CrystalsUncommitted over the last third
 * of a one-second timer and then plays Disable. InitializeCustom must find the child UIStatusbar
 * before Enable runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIOverlayWin : UIOverlay
{
    const float time = 1.0f;
    /// <summary>
    /// Draining begins once the timer passes this point, about two thirds of time.
    /// </summary>
    const float fallofStart = 0.666f;

    public Text RewardCounter;
    public RectTransform RewardBox;

    private double reward;
    private double decreaseCount;
    private double increase;
    private float timer;
    private bool timerStarted;
    private bool disabled;
    private bool showReward;

    private UIStatusbar statusbar;

    public Animator Animator;

    static readonly Vector2 SparcleSource = new Vector2(6, 25);
    static readonly Vector2 SparcleDestination = new Vector2(-307, 590);

    public override void Enable(bool enable)
    {
        base.Enable(enable);

        // Added on every Enable and removed only in Disable, so Disable must run between two
        // Enables or Tick would run twice per tick.
        GameController.Instance.OnGameTick += Tick;
        increase = 0;
        reward = DataCrystal.GetCrystalsForLevel(FightController.Instance.LevelCurrent - 1, ValueMediators.Player.GetBonusCrystals());
        showReward = reward > 0;

        RewardCounter.text = GameUtility.GetFormattedGameResource(Math.Round(reward));
        // Reward per second of time. Here it only sets the size of the sparkle burst.
        decreaseCount = Math.Round(reward / time);

        // The sparkle count is the natural log of the reward scaled by 0.75 to 1, with a minimum
        // of one: 1000 crystals gives ln 1000 ≈ 6.9, so 5 or 6 sparkles.
        if (reward > 0)
            for (int i = 0; i < (int)Mathf.Max(1f, UnityEngine.Random.Range(0.75f, 1f) * Mathf.Log((float)decreaseCount)); i++)
            {
                // Each sparkle starts within 64 units of SparcleSource on each axis.
                UISparcles.Instance.Sparcle(SparcleSource + new Vector2(UnityEngine.Random.Range(-1f, 1f) * 64f, UnityEngine.Random.Range(-1f, 1f) * 64f),
                    SparcleDestination,
                    GameCurrencies.Crystal);
            }

        RewardBox.gameObject.SetActive(showReward);

        timer = 0.0f;
        timerStarted = false;

        statusbar.Activate(true, false, false, GameCurrencies.Crystal, GameCurrencies.Default, true);

        disabled = false;
    }

    public override void Disable()
    {
        base.Disable();
        // Pairs with the subscription made in Enable.
        GameController.Instance.OnGameTick -= Tick;

        //Skip the timer but NOT the repeat UI
        Actions.SkipTimer();
    }

    public void Close()
    {
        Disable();
        // Clearing after Disable removes sparkles still in flight.
        UISparcles.Instance.Clear();
    }

    private void Tick(float deltaTime)
    {
        if (RewardBox != null && showReward && RewardBox.localScale != Vector3.one)
        {
            // Each tick closes 2.5% of the remaining gap and snaps to full size within 0.005,
            // because the lerp alone never reaches exactly one.
            RewardBox.localScale = Vector3.Lerp(RewardBox.localScale, Vector3.one, 0.025f);
            if ((RewardBox.localScale - Vector3.one).magnitude <= 0.005)
                RewardBox.localScale = Vector3.one;
        }

        // && binds tighter than ||, so the timer runs when the box is at full size, when there is
        // no box, or when there is no reward to show.
        if (RewardBox != null && showReward && RewardBox.localScale == Vector3.one || RewardBox == null || !showReward)
        {
            if (!disabled)
            {
                if (timerStarted)
                {
                    timer += Time.deltaTime;

                    // Each tick removes a fraction of what remains, set by the eased progress past
                    // fallofStart. With time at 1, the progress reaches 1 when the timer reaches
                    // 1.
                    if (timer > fallofStart)
                    {
                        double before = reward;
                        reward *= 1f - Easings.EaseIn((timer - fallofStart) * 2.994012f /* 1.0 / (1.0 - fallofStart) */
                            / (time), EasingTypes.Cubic, 1.70158f, 0.3f);

                        // Only the amount removed this tick is credited, so the credited total
                        // plus the shown reward always equals the starting reward.
                        GameResources.CrystalsUncommitted += (before - reward);
                        increase += (before - reward);
                        RewardCounter.text = GameUtility.GetFormattedGameResource(Math.Round(reward));

                        if (timer >= time)
                        {
                            Animator.Play("Disable");
                            statusbar.Deactivate();
                            // Rounding settles the fractional crystals left by the multiplicative
                            // drain.
                            GameResources.CrystalsUncommitted = Math.Round(GameResources.CrystalsUncommitted);

                            // Stops further crediting until the next Enable resets the flag.
                            disabled = true;
                        }
                    }
                }
            }
        }
    }

    public override void InitializeCustom()
    {
        base.InitializeCustom();

        statusbar = GetComponentInChildren<UIStatusbar>(true);
        if (statusbar == null)
            throw new Exception("Unable to find statusbar! " + this);
    }

    public void StartTimer()
    {
        timerStarted = true;
    }
}
