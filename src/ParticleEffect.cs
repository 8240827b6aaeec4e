using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Emits UI particles as children of this RectTransform while Emit is set; spawned particles are
/// ticked here even after emission stops.
/// </summary>
[Serializable]
public class ParticleEffect : MonoBehaviour
{
    /// <summary>
    /// Inclusive min/max pair edited in the inspector; RandomInBetween draws a fresh value on every
    /// read.
    /// </summary>
    [Serializable]
    public class Range
    {
        [SerializeField] float min;
        [SerializeField] float max;

        public float Minimum { get { return min; } }
        public float Maximum { get { return max; } }
        public float RandomInBetween
        {
            get
            {
                // With min greater than max the range is simply reversed; with min equal to max
                // this always yields that value.
                return UnityEngine.Random.Range(Minimum, Maximum);
            }
        }
    }

    public GameObject[] ParticlePrefabs;
    [SerializeField] Range particleSource;
    [SerializeField] Range particlesPerSecond;
    [SerializeField] Range particlesLifetime;
    [SerializeField] Range particleScale;
    [SerializeField] Range particleHorizontalDirection;
    [SerializeField] Range particleVerticalDirection;
    [SerializeField] Range particleSpeed;

    readonly Container container = new Container();

    int particlesToEmit;
    float timer;
    public bool Emit;

    #region Unity methods
    void Awake()
    {
        // Truncated, so a range of 2.0 to 4.9 gives 2, 3 or 4 particles for the first second.
        particlesToEmit = (int)particlesPerSecond.RandomInBetween;
    }

    void Update()
    {
        // Ticking comes before the Emit check so live particles keep moving and dying after
        // emission is switched off.
        container.TickAll(Time.deltaTime);

        if (!Emit)
        {
            return;
        }

        // At most one particle per frame, so at low frame rates fewer than the rolled count can
        // appear within the second.
        if (particlesToEmit-- > 0)
        {
            GenerateRandomParticle();
        }
        // Each time more than one second has passed, a new per-second count is rolled and the
        // budget is reset, discarding any unspent count.
        timer += Time.deltaTime;
        if (timer > 1)
        {
            particlesToEmit = (int)particlesPerSecond.RandomInBetween;
            timer = 0;
        }
    }
    #endregion Unity methods

    #region Public methods
    public void SetEmitEnabled(bool emit)
    {
        Emit = emit;
    }
    #endregion Public methods

    #region Particle methods/properties
    void GenerateRandomParticle()
    {
        // ParticlePrefabs must be non-empty; Range with an int upper bound excludes Length.
        GameObject prefab = ParticlePrefabs[UnityEngine.Random.Range(0, ParticlePrefabs.Length)];
        Particle particle = null;

        // Always true here, so a new particle is instantiated for every emission and the
        // container's inactive lists are never read back.
        if (particle == null)
        {
            // Nothing in the container, let's make one
            GameObject instance = Instantiate(prefab);
            particle = instance.GetComponent<Particle>();
            // The name is the container's grouping key, so all copies of one prefab share one
            // list.
            particle.name = prefab.name;
            container.Add(particle);
        }

        RectTransform particleTransform = particle.transform as RectTransform;
        // worldPositionStays false keeps the prefab's local layout relative to this transform.
        particleTransform.SetParent(transform, false);
        particleTransform.localScale = Vector3.one * particleScale.RandomInBetween;
        // Offset is half the rect size times a value in -1..1 times the source factor; for a
        // 200-wide rect and factor 1 the x lies in -100..100.
        particleTransform.anchoredPosition = new Vector2((transform as RectTransform).rect.width * UnityEngine.Random.Range(-1f, 1f) * 0.5f * particleSource.RandomInBetween, (transform as RectTransform).rect.height * UnityEngine.Random.Range(-1f, 1f) * 0.5f * particleSource.RandomInBetween);

        Vector2 direction = new Vector2(particleHorizontalDirection.RandomInBetween, particleVerticalDirection.RandomInBetween);

        particle.Spawn(particlesLifetime.RandomInBetween, particleSpeed.RandomInBetween, direction);
    }

    /// <summary>
    /// Tracks particles by prefab name in active and inactive lists, plus a flat list of those
    /// still to be ticked.
    /// </summary>
    class Container
    {
        readonly Dictionary<string, List<Particle>> active = new Dictionary<string, List<Particle>>();
        readonly Dictionary<string, List<Particle>> inactive = new Dictionary<string, List<Particle>>();
        readonly List<Particle> updated = new List<Particle>();

        /// <summary>
        /// Add a particle to be managed.
        /// </summary>
        /// <param name="p">The particle to add.</param>
        public void Add(Particle p)
        {
            if (p == null)
            {
                return;
            }
            if (IsInactive(p))
            {
                // If its inactive already it was an error
                return;
            }

            // A particle already in the inactive list was rejected above, so a particle is never
            // in both lists through Add.
            if (!active.ContainsKey(p.name))
            {
                // If we havent ever seen particles of this type before, set up the storage
                active[p.name] = new List<Particle>();
            }

            // Add the particle if its not already been added
            if (active[p.name].Contains(p))
            {
                return;
            }

            active[p.name].Add(p);
            // Handlers are registered only on a first add, so a repeated Add does not
            // double-subscribe.
            updated.Add(p);

            // Register for particle events, so we can update what we are managing
            p.End += new Particle.ParticleDelegate(OnParticleEnded);
            p.Destroyed += new Particle.ParticleDelegate(OnParticleDestroyed);
        }

        /// <summary>
        /// Get a stored particle.
        /// </summary>
        /// <param name="name">The particle to retrieve using its name.</param>
        /// <returns>A particle that was stored, or null if no particles match.</returns>
        public Particle Get(string name)
        {
            if (!inactive.ContainsKey(name))
            {
                // If we havent ever seen particles of this type, return no particle
                return null;
            }

            if (inactive[name].Count == 0)
            {
                // If we havent stored any particles, return no particle
                return null;
            }

            // Retrieve the first particle and remove it from the inactive storage
            Particle p = inactive[name].FirstOrDefault();
            inactive[name].Remove(p);
            return p;
        }

        /// <summary>
        /// Tick all the managed particles.
        /// </summary>
        /// <param name="deltaTime"></param>
        public void TickAll(float deltaTime)
        {
            // Tick must not add or remove from updated, or the enumeration throws.
            foreach (Particle item in updated)
            {
                item.Tick(deltaTime);
            }

            // Dead particles stop being ticked but stay in active or inactive until their End or
            // Destroyed event moves them.
            updated.RemoveAll(p => !p.Alive);
        }

        #region Particle handling
        /// <summary>
        /// Delegated method called when a particle ends its life cycle.
        /// </summary>
        /// <param name="p">The particle that ended.</param>
        void OnParticleEnded(Particle p)
        {
            if (p == null)
            {
                return;
            }
            // Remove it from the active and move it to the inactive lists
            if (IsActive(p))
            {
                active[p.name].Remove(p);
            }

            if (!inactive.ContainsKey(p.name))
            {
                inactive[p.name] = new List<Particle>();
            }
            inactive[p.name].Add(p);
        }

        /// <summary>
        /// Delegated method called when a particle is destroyed.
        /// </summary>
        /// <param name="p">The particle that was destroyed.</param>
        void OnParticleDestroyed(Particle p)
        {
            if (p == null)
            {
                return;
            }

            // Remove references to it.
            if (IsActive(p))
            {
                active[p.name].Remove(p);
            }
            if (IsInactive(p))
            {
                inactive[p.name].Remove(p);
            }
        }
        #endregion

        #region Status check
        /// <summary>
        /// Checks if a particle is active.
        /// </summary>
        /// <param name="p">Particle to check.</param>
        /// <returns>True if the particle is active in this container.</returns>
        bool IsActive(Particle p)
        {
            if (p == null)
            {
                return false;
            }

            if (active.ContainsKey(p.name))
            {
                return active[p.name].Contains(p);
            }

            return false;
        }

        /// <summary>
        /// Checks if a particle is inactive.
        /// </summary>
        /// <param name="p">Particle to check.</param>
        /// <returns>True if the particle is inactive in this container.</returns>
        bool IsInactive(Particle p)
        {
            if (p == null)
            {
                return false;
            }

            if (inactive.ContainsKey(p.name))
            {
                return inactive[p.name].Contains(p);
            }

            return false;
        }
        #endregion
    }
    #endregion Particle methods/properties
}
