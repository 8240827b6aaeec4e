/*
 * A catapult projectile moved each fight tick by MovingSpeed. At most once, while the Resource
 * spell is active and the bullet is inside the explosion bounds, it explodes: it grants a random
 * resource reward, plays its explode animation and raises OnExplode. It is destroyed when it
 * enters the castle bounds, and its OnDestroy removes it from its Source catapult and shakes the
 * wall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatapultBullet : MonoBehaviour
{
    #region Delegates
    public delegate void CatapulBulletEvent(CatapultBullet bullet);
    public CatapulBulletEvent OnExplode;
    #endregion

    #region Properties
    public float LifeTime { get; private set; }

    public float ExplodeTime { get; private set; }

    public Vector2 MovingSpeed { get; set; }

    public Catapult Source { get; set; }
    #endregion

    #region Public fields
    public CatapultBulletParticleEmitter Emitter;
    public Animator BulletImageAnimator;
    #endregion

    #region Private fields
    private bool exploded;
    #endregion

    #region Public methods
    public void Explode()
    {
        AudioController.Instance.PlayAudioClip("fightCatapultHit");

        if (this.Emitter != null)
        {
            // Enabling the emitter runs its OnEnable, which spawns the splinter particles; when
            // Emitter is null nothing is granted, animated or raised.
            this.Emitter.enabled = SpellController.Instance.IsSpellActive(Spells.Resource);

            var castleShop = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.MagesAcademy).BuildingData;

            GameResources.AddRandom(ValueMediators.Player.GetSpellValue(castleShop, Data.GetAssociatedUpgradeType(Spells.Resource), -1), GameCurrencies.Gems, GameCurrencies.Gold, GameCurrencies.Stone, GameCurrencies.Wood);

            this.exploded = true;
            this.BulletImageAnimator.SetTrigger("Explode");

            if (this.OnExplode != null)
                OnExplode(this);
        }
    }
    #endregion

    #region Private methods
    private void Tick(float deltaTime)
    {
        this.transform.Translate(this.MovingSpeed * deltaTime);
        // The emitter reads this speed when it computes particle directions.
        this.Emitter.ParentMovingSpeed = this.MovingSpeed;
        this.LifeTime -= deltaTime;

        if (!this.exploded && SpellController.Instance.IsSpellActive(Spells.Resource) && this.ReachedGoal(CatapultController.Instance.ExplosionBounds))
        {
            this.Explode();
        }

        if (this.ReachedGoal(CatapultController.Instance.CastleBounds))
        {
            Destroy(this.gameObject);
        }
    }

    private bool ReachedGoal(RectTransform rt)
    {
        // The bullet's anchored position is taken relative to the target's and tested against the
        // target's local rect, so both must share a parent space; a 200-wide rect with a centered
        // pivot spans -100 to 100.
        return rt.rect.Contains(((RectTransform)this.transform).anchoredPosition - rt.anchoredPosition);
    }
    #endregion

    #region Unity methods
    void Awake()
    {
        this.ExplodeTime = this.LifeTime * (SpellController.Instance.IsSpellActive(Spells.Resource) ? 0.5f : 0.05f);
    }

    void OnEnable()
    {
        // Both tick events move the bullet, so it keeps flying in either fight phase.
        FightController.Instance.OnTick += this.Tick;
        FightController.Instance.OnTickInBetween += this.Tick;
    }

    void OnDisable()
    {
        FightController.Instance.OnTick -= this.Tick;
        FightController.Instance.OnTickInBetween -= this.Tick;
    }

    void OnDestroy()
    {
        this.Source.Remove(this);
        WallShake.Instance.TriggerShake();

        FightController.Instance.OnTick -= this.Tick;
        FightController.Instance.OnTickInBetween -= this.Tick;
    }
    #endregion
}
