/*
 * Spawns splinter particles under a catapult bullet when it is enabled, then moves each of them on
 * every fight tick by a fixed velocity stored per particle. Each velocity comes from the parent
 * bullet's speed and direction, spread by a random angle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatapultBulletParticleEmitter : MonoBehaviour
{
    #region Properties
    public Vector2 ParentMovingSpeed { get; set; }

    public CatapultBullet Source { get; set; }
    #endregion

    #region Public fields
    public RectTransform ParticlePrefab;

    public int ParticleMin = 3;
    public int ParticleMax = 6;

    public float EmitterAngle = 30f;
    public float EmitterFraction = 0.15f;
    #endregion

    #region Private fields
    private Dictionary<RectTransform, Vector2> particles = new Dictionary<RectTransform, Vector2>();
    #endregion

    #region Unity methods
    void OnEnable()
    {
        FightController.Instance.OnTick += this.Tick;
        FightController.Instance.OnTickInBetween += this.Tick;

        if (this.ParticlePrefab != null)
        {
            // The integer Random.Range excludes the upper bound, so the defaults give 3 to 5
            // particles.
            var count = UnityEngine.Random.Range(this.ParticleMin, this.ParticleMax);

            for (int i = 0; i < count; i++)
            {
                RectTransform rt = UnityEngine.Object.Instantiate(this.ParticlePrefab);
                rt.SetParent(this.transform);
                rt.name = "particle_" + i;
                rt.localScale = Vector3.one;
                rt.anchoredPosition = Vector2.zero;
                rt.sizeDelta *= 0.5f;

                rt.GetComponent<Image>().sprite = AssetController.Instance.GetSplinterRandom();

                // The extra factor is 1 to 1.5, applied on top of the 85% of the bullet's speed
                // that GenerateParticleMovingSpeed uses with the default fraction.
                var movingSpeed = this.GenerateParticleMovingSpeed() * UnityEngine.Random.Range(2f, 3f) * 0.5f;

                this.particles.Add(rt, movingSpeed);
            }
        }
    }

    void OnDisable()
    {
        FightController.Instance.OnTick -= this.Tick;
        FightController.Instance.OnTickInBetween -= this.Tick;
    }

    private void OnDestroy()
    {
        FightController.Instance.OnTick -= this.Tick;
        FightController.Instance.OnTickInBetween -= this.Tick;
    }
    #endregion

    #region Private methods
    private void Tick(float deltaTime)
    {
        foreach (var kvp in this.particles)
        {
            kvp.Key.Translate(kvp.Value * deltaTime);
        }
    }

    private Vector2 GenerateParticleMovingSpeed()
    {
        // A bullet speed of 720 with EmitterFraction 0.15 gives a base length of 612, so with the
        // later factor particles move at 612 to 918.
        Vector2 vec = new Vector2(0, this.ParentMovingSpeed.magnitude * (1 - this.EmitterFraction));

        // since we are scaling an image, rotation negates the "sideways" movement so we need to rotate further.
        float baseRotation = GameUtility.GetAngleBetweenTwoPoints(Vector2.zero, this.ParentMovingSpeed);
        // emitting particles faster or slower around a 'diamond cone' with '4 ends'
        float additionalRotation = UnityEngine.Random.Range(-1f, 1f) * this.EmitterAngle;

        // The bullet's Source must be set before the emitter is enabled. The catapult's x scale of
        // -0.9 or 0.9 turns the 45 correction into +40.5 or -40.5, added to a random spread of up
        // to 30 either way around the bullet's direction.
        var catapultBullet = this.GetComponentInParent<CatapultBullet>();
        var sourceCatapult = catapultBullet.Source;
        var scale = sourceCatapult.transform.localScale.x;

        vec = GameUtility.RotatePoint2D(vec, Vector2.zero, additionalRotation + baseRotation - 45f * scale);

        return vec;
    }
    #endregion
}
