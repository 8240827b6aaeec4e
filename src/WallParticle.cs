/*
 * Moves a UI particle by its force each frame and damps the force by Fraction. It fades the image
 * as the force shrinks relative to the first force assigned, then destroys itself once the force
 * is small and raises OnEnd.
 */
using UnityEngine;
using UnityEngine.UI;

public class WallParticle : MonoBehaviour
{
	public delegate void ParticleEvent(WallParticle trigger);
	public ParticleEvent OnEnd;

	private Vector2 Position
	{
		get
		{
			return ((RectTransform)transform).anchoredPosition;
		}
		set
		{
			((RectTransform)transform).anchoredPosition = value;
		}
	}

	public WallParticleController Parent
	{
		get;
		set;
	}
	
	private Image Icon
	{
		get
		{
			return GetComponent<Image>();
		}
	}

	public float Fraction = 0.025f;
	private bool setRootForce;
	private Vector2 force;
	private Vector2 forceRoot;
	public Vector2 Force
	{
		get
		{
			return force;
		}
		set
		{
			// Only the first assigned force is kept as the fade reference; later assignments
			// change only the motion.
			if(!setRootForce)
			{
				forceRoot = value;
				setRootForce = true;
			}
			force = value;
		}
	}
	private static readonly Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private static readonly Color transparent = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	private void Update()
	{
		Position += Force;
		// With Fraction 0.025, the force after n frames is 0.975^n of its value.
		force *= 1.0f - Fraction;
		// Alpha is 1 at the reference force and falls toward 0 through a cubic ease-out of the
		// force ratio.
		Icon.color = Color.Lerp(white, transparent, 1.0f - Easings.EaseOut(force.magnitude / forceRoot.magnitude, EasingTypes.Cubic));
		// The particle is removed once the force length is about 0.112 or less, since 0.112
		// squared is 0.0125.
		if(force.sqrMagnitude <= 0.0125f)
		{
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		if(OnEnd != null)
		{
			OnEnd(this);
		}
	}
}
