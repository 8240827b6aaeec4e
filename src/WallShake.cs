using UnityEngine;

/// <summary>
/// Bobs the wall vertically around Root with a decaying amplitude, and queues debris when a new
/// shake starts.
/// </summary>
public class WallShake : MonoBehaviour {
	public static WallShake Instance { get; private set; }
    public WallParticleController ParticleController;
	public float ShakeDistanceMin = 6f;
	public float ShakeDistanceMax = 6f;
	public float ShakeFraction = 0.075f;
	private bool shaking = false;
	private bool shakeUp = false;
	private float shakeDistance = 0f;
	private float shakeDistanceMax = 0f;

	private Vector2 Root { get; set; }

	/*
	 * METHODS
	 */

	private void OnEnable()
	{
		FightController.Instance.OnTick += Tick;
        FightController.Instance.OnTickInBetween += Tick;
	}

	private void OnDisable()
	{
		FightController.Instance.OnTick -= Tick;
		FightController.Instance.OnTickInBetween -= Tick;
	}

	/// <summary>
	/// Singleton mechanic - prevents more than one instance of this class
	/// </summary>
	private void Awake ()
	{
        //Singleton mechanic
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this);

        // Forces a layout pass so RectTransform values are current before Root is set.
        Canvas.ForceUpdateCanvases();
        Root = transform.GetComponent<RectTransform>().anchoredPosition;
    }

	/// <summary>
	/// Called on every frame
	/// </summary>
	private void LateUpdate ()
	{
		if(shaking)
		{
			// Only y is offset; x keeps whatever the layout assigned.
			Vector3 pos = transform.GetComponent<RectTransform>().anchoredPosition;
			pos.y = Root.y + shakeDistance;
			transform.GetComponent<RectTransform>().anchoredPosition = pos;
		}
		else
			transform.GetComponent<RectTransform>().anchoredPosition = Root;
	}

	/// <summary>
	/// Called on every tick, depending on the FightController tick interval
	/// </summary>
	private void Tick(float deltaTime)
	{
		if(shaking)
		{
			if(shakeUp)
			{
				// Each tick moves the offset 65% of the way to the amplitude, 50% on the way down.
				shakeDistance = Mathf.Lerp(shakeDistance, shakeDistanceMax, 0.65f);
				if(Mathf.Abs(shakeDistance - shakeDistanceMax) <= ShakeFraction)
				{
					shakeUp = false;
					// Each turn-around shrinks the amplitude by ShakeFraction, for example 6 * (1
					// - 0.075) = 5.55.
					shakeDistanceMax = Mathf.Lerp(shakeDistanceMax, 0f, ShakeFraction);
				}
			}
			else
			{
				shakeDistance = Mathf.Lerp(shakeDistance, -shakeDistanceMax, 0.5f);
				if(Mathf.Abs(shakeDistance + shakeDistanceMax) <= ShakeFraction)
				{
					shakeUp = true;
					shakeDistanceMax = Mathf.Lerp(shakeDistanceMax, 0f, ShakeFraction);
				}
			}

			// The shake ends once the amplitude drops below half a unit.
			shaking = shakeDistanceMax >= 0.5f;
		}
	}
		
	/// <summary>
	/// Triggers the shake
	/// </summary>
	public void TriggerShake ()
	{
		if (!shaking && ParticleController != null)
		{
			// With the defaults Min == Max == 6, the divisor is zero; Mathf.Lerp clamps its t, so
			// the particle count stays between 4 and 16.
			float delta = Mathf.Abs(shakeDistanceMax - ShakeDistanceMin) / Mathf.Abs(ShakeDistanceMax - ShakeDistanceMin);
            ParticleController.AddParticles((int)Mathf.Round(Mathf.Lerp(4, 16, delta)));
		}

		shaking = true;
		shakeDistance = 0f;
		shakeDistanceMax = Random.Range (ShakeDistanceMin, ShakeDistanceMax);
		shakeUp = Random.Range (0f, 1f) <= 0.5f;
	}
}
