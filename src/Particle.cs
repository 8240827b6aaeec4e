/*
 * Moves a UI image particle in a straight line and fades it in and out over its lifetime, then
 * destroys its object. Spawn sets the motion and starts the fade-in, and an outside owner must
 * call Tick each frame. The nested Fade holds one color transition at a time. Destroyed is raised
 * from OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class Particle : MonoBehaviour {
	public delegate void ParticleDelegate(Particle particle);

	private const float fadeInDuration = 0.15f;
	private const float fadeOutDuration = 0.25f;

	private float lifetime;
	private float lifetimeMax;
	private float speed;
	private Vector2 direction;

	private RectTransform rectTransform;
	private Fade colorFade = new Fade();
	private bool isFadingOut;

	private static readonly Color Transparent = new Color(1f, 1f, 1f, 0f);
	private static readonly Color White = new Color(1f, 1f, 1f, 1f);

    public event ParticleDelegate End;
    public event ParticleDelegate Destroyed;

    public bool Alive { get { return lifetime < lifetimeMax; } }

    public void Spawn(float lifetime, float speed, Vector2 direction)
    {
		lifetimeMax = lifetime;
        this.lifetime = 0.0f;
        this.speed = speed;
        this.direction = direction;

		rectTransform = transform as RectTransform;

		// The fade-in takes 15% of the lifetime; a 2 s particle fades in over 0.3 s.
		colorFade.Start(lifetimeMax * fadeInDuration, Transparent, White);
		GetComponent<Image>().color = colorFade.Current;

		isFadingOut = false;

        gameObject.SetActive(true);
    }

	public void Tick(float deltaTime) {
		rectTransform.anchoredPosition += direction * speed * deltaTime;

		colorFade.Tick(deltaTime);

		GetComponent<Image>().color = colorFade.Current;

		lifetime += deltaTime;

		// The fade-out starts at 75% of the lifetime and lasts 25%, so it reaches transparent as
		// the particle dies: for 2 s, it runs from 1.5 s to 2 s.
		if (lifetime >= lifetimeMax * 0.75f && !isFadingOut) {
			colorFade.Start(lifetimeMax * fadeOutDuration, White, Transparent);
			isFadingOut = true;
		}

		// Destroy takes effect at the end of the frame, and OnDestroy then raises Destroyed.
		if (!Alive) {
			Destroy(gameObject);
		}
	}

	class Fade {
		private Color src;
		private Color dst;

		private float duration;
		private float durationMax;

		public Color Current { get; private set; }

		public void Start(float duration, Color src, Color dst) {
			this.duration = duration;
			durationMax = this.duration;

			this.src = src;
			this.dst = dst;

			Current = src;
		}

		/// <summary>
		/// Interpolates by the elapsed fraction while duration counts down. With durationMax 0.3
		/// and 0.1 left, the color is two thirds of the way to dst. At zero or below, it holds dst.
		/// </summary>
		public void Tick(float deltaTime) {
			if (duration <= 0f) {
				Current = dst;
				return;
			}

			duration -= deltaTime;

			Current = Color.Lerp(src, dst, 1f - duration / durationMax);
		}
	}

	void OnDestroy() {
		if (Destroyed != null) {
			Destroyed(this);
		}
	}
}
