/*
 * Spawns wall particles over time. Callers queue a count with AddParticles, and each bullet or
 * game tick emits at most one particle when a random timer runs out. Each particle is placed at a
 * random spot within this rect with a random scale and an upward force. Particles are tracked
 * until they report their end, and disabling the controller destroys every tracked one.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallParticleController : MonoBehaviour
{
	public RectTransform ParticlePrefab;
	public float ParticleTimerMin = 0.05f;
	public float ParticleTimerMax = 0.15f;
	private List<WallParticle> particles = new List<WallParticle>();
	private int particlesToEmit = 0;
	private float particleTimer = 0f;

	private Rect Bounds { get { return ((RectTransform)transform).rect; } }

	/*
	 * METHODS
	 */

	private void OnEnable()
	{
		// Subscribes to both tick events. OnDisable removes it from both.
		GameController.Instance.OnBulletTick += Tick;
		GameController.Instance.OnGameTick += Tick;
	}

	private void OnDisable()
	{
		GameController.Instance.OnBulletTick -= Tick;
		GameController.Instance.OnGameTick -= Tick;
		ClearParticles();
	}

	/// <summary>
	/// Processes the game tick
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	private void GameTick(float deltaTime)
	{
		Tick(deltaTime);
	}

	public void AddParticles(int amount)
	{
		particlesToEmit += amount;
	}

	private void Tick(float deltaTime)
	{
		if(particlesToEmit > 0)
		{
			particleTimer -= deltaTime;
			// The timer is reset, not accumulated, so one tick emits at most one particle however
			// large its delta.
			if(particleTimer <= 0f)
			{
				CreateParticle();
				particleTimer = Random.Range(ParticleTimerMin, ParticleTimerMax);
			}
		}
	}
		
	/// <summary>
	/// Creates a random Particle (called from Tick)
	/// </summary>
	private void CreateParticle()
	{
		// Without a prefab nothing spawns and the queued count stays as it is.
		if (ParticlePrefab != null) 
		{
			Vector2 posSpawn = Vector2.zero;
			// Offsets span the whole rect around the anchor: a rect 200 wide gives x from -100 to
			// 100.
			posSpawn.x = Random.Range (-1f, 1f) * Bounds.width / 2f;
			posSpawn.y = Random.Range (-1f, 1f) * Bounds.height / 2f;
			
			RectTransform particle = Instantiate(ParticlePrefab);
            particle.transform.SetParent(transform);
            // As the first sibling, the particle draws behind this object's other children.
            particle.transform.SetAsFirstSibling();
			particle.transform.localScale = Vector3.one * Random.Range(0.75f, 1.25f);
			particle.anchoredPosition = posSpawn;
		
			WallParticle wall = particle.GetComponent<WallParticle>();
			wall.Parent = this;
			wall.OnEnd += RemoveParticle;
            // The horizontal force is at most 1.25 either way, and the upward force runs from 2 to
            // 6.
            wall.Force = new Vector2(Random.Range(-1f, 1f) * 1.25f, Random.Range(2f, 6f));
		
			particles.Add(wall);
			particlesToEmit--;
		}
	}

	/// <summary>
	/// Event handler - Removes the particle from the system
	/// </summary>
	private void RemoveParticle(WallParticle p)
	{
		// Called through each particle's OnEnd. It only drops the reference.
		if (particles.Contains (p))
			particles.Remove (p);
	}

    private void ClearParticles()
    {
        foreach(WallParticle p in particles)
        {
            Destroy(p.gameObject);
        }
        particles.Clear();
    }
}
