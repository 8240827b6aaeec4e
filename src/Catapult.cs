/*
 * Drives a Spine-animated catapult UI element that lobs bullets during a fight. OnEnable hooks the
 * fight and bullet-time events, then poses the skeleton on the first frame of its looping "shot"
 * animation and freezes it. Shoot unfreezes it and starts a 0.2 second countdown; the fight's Tick
 * advances the countdown, which spawns one bullet, and the animation's Complete event freezes the
 * skeleton again. Each bullet is kept in a list with ShowText attached to its OnExplode, and
 * OnDisable unhooks the events and destroys the bullets still alive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System;
using Spine;
using System.Linq;

public class Catapult : MonoBehaviour
{
    static Font TextFont;

    #region Properties
    public CatapultController Parent { get; set; }

    public bool Left;

    /* This seems to reverse the scaling of the castle slightly, but only on the preview resolutions */
    float SpeedScale { get { return 1f / (this.GetComponentInParent<CanvasScaler>().referenceResolution.x / Screen.currentResolution.width); } }

    #endregion

    #region Public Fields
    public RectTransform BulletPrefab;

    public float SpeedMin = 2f;
    public float SpeedMax = 3f;

    public float AngleMin;
    public float AngleMax;

    #endregion

    #region Private Fields
    private SkeletonGraphic sGraphic;
    private SkeletonAnimator sAnimator;

    private static readonly Vector2 bulletOffset = new Vector2(-50, 130f);

    private List<CatapultBullet> bullets = new List<CatapultBullet>();

    /// <summary>
    /// Set together with bulletTimer whenever an animation entry starts, and cleared once the
    /// delayed bullet exists, so each start yields one bullet.
    /// </summary>
    private bool bulletGenerate;

    private float bulletTimer;
    #endregion

    #region Public methods
    private void Awake()
    {
        if (TextFont == null)
            TextFont = Resources.Load<Font>("Fonts/Arial");
    }

    /// <summary>
    /// Setting the object inactive runs OnDisable, which destroys live bullets; the OnStartBegan
    /// hook stays attached, so a hidden catapult is checked again at the next level start.
    /// </summary>
    private void OnLevelStart()
    {
        /* Show catapult shots only if the enemies attack the player or the attack the wall to remain fluid  */
        this.gameObject.SetActive(ClickerController.Instance.FightClicker.Enemy.CanCauseDamage);
    }

    void OnEnable()
    {
        try
        {
            if (FightController.Instance != null)
            {
                FightController.Instance.OnTick += this.Tick;

                // If the catapult is not shot because all monsters are beaten.
                FightController.Instance.OnStartEnd += this.Shoot;

                // If the catapult still shoots but levels should be skipped and we have reached the wall.
                FightController.Instance.OnEndBegan += this.Die;
            }

            GameController.Instance.OnBulletTimeStart += this.OnBulletTime;
            GameController.Instance.OnBulletTimeEnd += this.OnBulletTime;

            FightController.Instance.OnStartBegan += this.OnLevelStart;

            /* Run the first level start check to see if we need to hide the catapult */
            this.OnLevelStart();

            if (this.sAnimator == null)
                this.sAnimator = this.GetComponentInChildren<SkeletonAnimator>(true);

            // The skeleton is initialized and its Start/Complete handlers are attached only on the
            // first enable, which keeps the handlers from stacking on later enables.
            if (this.sGraphic == null)
            {
                this.sGraphic = this.GetComponentInChildren<SkeletonGraphic>(true);
                this.sGraphic.Initialize(true);
                this.sGraphic.AnimationState.Start += this.StartBulletTimer;
                this.sGraphic.AnimationState.Complete += this.ResetBulletTimer;
            }

            foreach (var bullet in bullets)
            {
                bullet.gameObject.SetActive(true);
            }

            // The skeleton must be unfrozen while the pose is set: the looping shot is rewound to
            // time zero and applied with a zero-length update, then frozen so the catapult shows
            // the first frame without playing.
            sGraphic.freeze = false;
            /* Always force a shot in preview mode */
            sGraphic.AnimationState.ClearTracks();
            sGraphic.AnimationState.SetAnimation(0, "shot", true);
            sGraphic.AnimationState.GetCurrent(0).TrackTime = 0f;
            sGraphic.AnimationState.Update(0f);
            sGraphic.freeze = true;

            if (this.Left)
            {
                this.transform.localScale = new Vector3(-1f, 1, 1);
            }
            else
            {
                this.transform.localScale = new Vector3(1f, 1, 1);
            }
            // Applied after the mirroring, so the final x scale is -0.9 for a left catapult and
            // 0.9 otherwise; GenerateBullet reads this value.
            this.transform.localScale *= 0.9f;
        }
        catch (Exception e)
        {
            throw new Exception(e.Message + "\n" + e.StackTrace);
        }
    }

    void OnDisable()
    {
        FightController.Instance.OnTick -= this.Tick;
        FightController.Instance.OnStartEnd -= this.Shoot;
        FightController.Instance.OnEndBegan -= this.Die;

        GameController.Instance.OnBulletTimeStart -= this.OnBulletTime;
        GameController.Instance.OnBulletTimeEnd -= this.OnBulletTime;

        // Destroy is deferred to the end of the frame, so the loop is not disturbed; each bullet's
        // OnDestroy later calls Remove, which finds the list already cleared and does nothing.
        foreach (var bullet in this.bullets)
        {
            Destroy(bullet.gameObject);
        }

        this.bullets.Clear();
    }

    public void SetTimeScale(float timeScale)
    {
        this.sGraphic.timeScale = timeScale;
    }

    #endregion

    #region Callback methods
    /// <summary>
    /// Unfreezes the skeleton, restarts the looping shot and starts the bullet countdown directly;
    /// the TrackEntry argument only matches the handler signature and is not read.
    /// </summary>
    public void Shoot()
    {
        sGraphic.freeze = false;
        this.sGraphic.AnimationState.SetAnimation(0, "shot", true);

        this.StartBulletTimer(new TrackEntry());
    }

    private void PauseOrResume()
    {
        sGraphic.freeze = FightController.Instance.IsRunning;
    }

    private void Die()
    {
        if (FightController.Instance.HasPlayerWon)
        {
            this.sGraphic.AnimationState.SetAnimation(0, "dead", false);
        }
        else
        {
            sGraphic.freeze = true;
        }
    }

    private void StartBulletTimer(TrackEntry trackEntry)
    {

        this.bulletTimer = 0.2f;
        this.bulletGenerate = true;
    }

    private void ResetBulletTimer(TrackEntry trackEntry)
    {
        sGraphic.freeze = true;
    }

    /// <summary>
    /// While frozen nothing counts down, so a pending bullet waits until Shoot unfreezes the
    /// skeleton. With 1/60 second ticks the 0.2 second timer runs out after about 12 ticks.
    /// </summary>
    private void Tick(float deltaTime)
    {
        if (this.sGraphic.freeze)
            return;

        if (this.bulletGenerate)
        {
            this.bulletTimer -= deltaTime;

            if (this.bulletTimer <= 0)
            {
                this.GenerateBullet();
                this.bulletGenerate = false;
            }
        }
    }

    private void GenerateBullet()
    {
        if (this.BulletPrefab != null)
        {
            var bulletRT = UnityEngine.Object.Instantiate(this.BulletPrefab);
            bulletRT.SetParent(this.transform.parent);

            var offset = Catapult.bulletOffset;
            // A left catapult has x scale -0.9, so the offset becomes (45, 130); a right one gets
            // (-45, 130).
            offset.x *= this.transform.localScale.x;
            bulletRT.anchoredPosition = ((RectTransform)this.transform).anchoredPosition + offset;

            bulletRT.localScale = Vector3.one;
            var bullet = bulletRT.GetComponent<CatapultBullet>();
            bullet.Source = this;
            this.Add(bullet);

            // The speed is divided by the current frame time, so at 60 frames per second a drawn
            // speed of 2 gives a vector of length 2 × 6 × 60 = 720 before
            // GameUtility.RotatePoint2D turns it by the drawn angle plus 180.
            bullet.MovingSpeed = GameUtility.RotatePoint2D(new Vector2(0f, UnityEngine.Random.Range(this.SpeedMin, this.SpeedMax) * 6f * (1f / Time.deltaTime)), Vector2.zero, UnityEngine.Random.Range(this.AngleMin, this.AngleMax) + 180f);
        }
    }
    #endregion

    #region Bullets
    private void Add(CatapultBullet bullet)
    {
        // The Contains check keeps ShowText from being attached twice to the same bullet.
        if (!this.bullets.Contains(bullet))
        {
            this.bullets.Add(bullet);
            bullet.OnExplode += this.ShowText;
        }
    }

    public void Remove(CatapultBullet bullet)
    {
        if (this.bullets.Contains(bullet))
        {
            this.bullets.Remove(bullet);
            bullet.OnExplode -= this.ShowText;
        }
    }

    private void ShowText(CatapultBullet bullet)
    {
        var go = new GameObject();
        Ascend ascend = go.AddComponent<Ascend>();
        var text = go.AddComponent<Text>();

        // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4; that
        // same amount goes to all four currencies.
        var value = Math.Round(Values.Upgrade(ValueMediators.Player, Data.UpgradeTypes.SpellDarkRitual, GameCurrencies.Default));
        GameResources.Add(value, GameCurrencies.Gems, false);
        GameResources.Add(value, GameCurrencies.Gold, false);
        GameResources.Add(value, GameCurrencies.Stone, false);
        GameResources.Add(value, GameCurrencies.Wood, false);

        text.text = GameUtility.GetFormattedGameResource(value);
        text.font = TextFont;
        text.color = Color.white;
        text.fontSize = 48;

        ascend.Lifetime = UnityEngine.Random.Range(0.5f, 0.75f);
    }
    #endregion

    private void OnBulletTime(float timeScale)
    {
        this.sGraphic.timeScale = timeScale;
    }
}
