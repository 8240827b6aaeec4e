/*
 * Maps a relative time to eased progress along a chosen curve, in three flavours: in, out and
 * in-out. Each entry point first clamps, returning exactly 0 at or before 0 and exactly 1 at or
 * after 1, so curves that overshoot still end on their targets. An unhandled type returns 0.
 * In-out variants double the time and join an in-curve on the first half to an out-curve on the
 * second, each scaled by 0.5. All Bounce variants are built from GetBounceAmount.
 */
using UnityEngine;

public static class Easings
{
	/// <summary>
	/// 7.5625 is 2.75 squared, so the first bounce arc, 7.5625·t², reaches exactly 1 at t = 1/2.75.
	/// </summary>
	static readonly float baseFactor = 7.5625f;

	//================================================================================
	// Easing In
	// ---------------------------------------------------------------------------
	public static float EaseIn(float relativeTime, EasingTypes type, float overshoot = 1.70158f, float period = 0.3f)
	{
		// clamp
		if (relativeTime <= 0)
			return 0;
		if (relativeTime >= 1)
			return 1;

		switch (type)
		{
		case EasingTypes.Linear:
			return relativeTime;

		case EasingTypes.Sine:
			return -1f * Mathf.Cos(relativeTime / 2f * Mathf.PI) + 1f;

		case EasingTypes.Quadratic:
			return Mathf.Pow(relativeTime, 2);

		case EasingTypes.Cubic:
			return Mathf.Pow(relativeTime, 3);

		case EasingTypes.Quart:
			return Mathf.Pow(relativeTime, 4);

		case EasingTypes.Quint:
			return Mathf.Pow(relativeTime, 5);

		case EasingTypes.Exponential:
			return Mathf.Pow(2f, 10f * (relativeTime - 1f));

		case EasingTypes.Circular:
			return -1f * (Mathf.Sqrt(1f - Mathf.Pow(relativeTime, 2)) - 1);

		case EasingTypes.Back:
			// Back dips below zero before rising. At t = 0.5 with the default overshoot it gives
			// 0.25 × (1.35079 − 1.70158) ≈ −0.088.
			return (Mathf.Pow(relativeTime, 2)) * ((overshoot + 1f) * relativeTime - overshoot);

		case EasingTypes.Elastic:
			// The oscillation grows with amplitude 2^(10(t−1)). period sets the wavelength as a
			// share of the time range, 0.3 by default.
			return -1f * Mathf.Pow(2f, 10f * (relativeTime - 1f)) * Mathf.Sin((relativeTime - 1f - period / 4f) * Mathf.PI * 2f / period);

		case EasingTypes.Bounce:
			// Bounce in is bounce out mirrored: 1 minus the bounce value at the mirrored time.
			return 1 - GetBounceAmount(1 - relativeTime);
		}

		return 0;
	}

	//================================================================================
	// Easing Out
	// ---------------------------------------------------------------------------
	public static float EaseOut(float relativeTime, EasingTypes type, float overshoot = 1.70158f, float period = 0.3f)
	{
		// clamp
		if (relativeTime <= 0)
			return 0;
		if (relativeTime >= 1)
			return 1;

		switch (type)
		{
		case EasingTypes.Linear:
			return relativeTime;

		case EasingTypes.Sine:
			return Mathf.Sin(relativeTime * Mathf.PI / 2);

		case EasingTypes.Quadratic:
			// Equals 1 − (1 − t)², the mirror image of quadratic in.
			return -1f * relativeTime * (relativeTime - 2f);

		case EasingTypes.Cubic:
			return Mathf.Pow(relativeTime - 1f, 3) + 1f;

		case EasingTypes.Quart:
			return -1f * (Mathf.Pow(relativeTime - 1, 4) - 1);

		case EasingTypes.Quint:
			return (Mathf.Pow(relativeTime - 1f, 5) + 1);

		case EasingTypes.Exponential:
			return -Mathf.Pow(2f, -10f * relativeTime) + 1f;

		case EasingTypes.Circular:
			return Mathf.Sqrt(1f - Mathf.Pow(relativeTime - 1f, 2f));

		case EasingTypes.Back:
			// Rises above 1 before settling back, the mirror image of Back in.
			return Mathf.Pow(relativeTime - 1f, 2f) * ((overshoot + 1f) * (relativeTime - 1f) + overshoot) + 1f;

		case EasingTypes.Elastic:
			return Mathf.Pow(2f, -10f * relativeTime) * Mathf.Sin((relativeTime - period / 4f) * 2 * Mathf.PI / period) + 1f;

		case EasingTypes.Bounce:
			return GetBounceAmount(relativeTime);
		}

		return 0;
	}

	//================================================================================
	// Easing In-Out
	// ---------------------------------------------------------------------------
	public static float EaseInOut(float relativeTime, EasingTypes type, float overshoot = 1.70158f, float period = 0.3f)
	{
		// clamp
		if (relativeTime <= 0)
			return 0;
		if (relativeTime >= 1)
			return 1;

		switch (type)
		{
		case EasingTypes.Linear:
			return relativeTime;

		case EasingTypes.Sine:
			return -0.5f * (Mathf.Cos(relativeTime * Mathf.PI) - 1f);

		case EasingTypes.Quadratic:
			// Worked example: t = 0.75 doubles to 1.5, takes the second branch and gives −0.5 ×
			// (0.5 × −1.5 − 1) = 0.875.
			relativeTime *= 2;
			if (relativeTime < 1f)
				return 0.5f * Mathf.Pow(relativeTime, 2);
			return -0.5f * ((relativeTime - 1f) * (relativeTime - 3f) - 1f);

		case EasingTypes.Cubic:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return 0.5f * Mathf.Pow(relativeTime, 3);
			return 0.5f * (Mathf.Pow(relativeTime - 2f, 3) + 2f);

		case EasingTypes.Quart:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return 0.5f * Mathf.Pow(relativeTime, 4);
			return -0.5f * (Mathf.Pow(relativeTime - 2f, 4) - 2f);

		case EasingTypes.Quint:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return 0.5f * Mathf.Pow(relativeTime, 5);
			return 0.5f * (Mathf.Pow(relativeTime - 2f, 5) + 2);

		case EasingTypes.Exponential:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return 0.5f * Mathf.Pow(2f, 10f * (relativeTime - 1f));
			return 0.5f * (-1f * Mathf.Pow(2f, -10f * (relativeTime - 1f)) + 2f);

		case EasingTypes.Circular:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return -0.5f * (Mathf.Sqrt(1f - Mathf.Pow(relativeTime, 2)) - 1f);
			return 0.5f * (Mathf.Sqrt(1f - Mathf.Pow(relativeTime - 2f, 2)) + 1f);

		case EasingTypes.Back:
			relativeTime *= 2;
			if (relativeTime < 1f)
				return Mathf.Pow(relativeTime, 2) * ((overshoot + 1f) * relativeTime - overshoot) / 2f;
			return Mathf.Pow(relativeTime - 2f, 2) * ((overshoot + 1f) * (relativeTime - 2f) + overshoot) / 2f + 1;

		case EasingTypes.Elastic:
			// Elastic shifts the doubled time to the range −1..1, so its split falls at 0 rather
			// than at 1.
			relativeTime *= 2;
			relativeTime--;
			if (relativeTime < 0)
				return -0.5f * Mathf.Pow(2f, 10f * relativeTime) * Mathf.Sin((relativeTime - period / 4f) * Mathf.PI * 2 / period);
			return Mathf.Pow(2f, -10f * relativeTime) * Mathf.Sin((relativeTime - period / 4f) * Mathf.PI * 2 / period) * 0.5f + 1f;

		case EasingTypes.Bounce:
			// The first half plays bounce in at double speed and the second half plays bounce out,
			// each squeezed into half the output range.
			if (relativeTime < 0.5f)
				return (1 - GetBounceAmount(1 - relativeTime * 2)) * 0.5f;
			return 0.5f * (GetBounceAmount(relativeTime * 2 - 1f) + 1f);
		}

		return 0;
	}

	//================================================================================
	// ---------------------------------------------------------------------------
	static float GetBounceAmount(float relativeTime)
	{
		const float a = 2.75f;
		if (relativeTime < (1 / a))
			return baseFactor * Mathf.Pow(relativeTime, 2);
		if (relativeTime < (2 / a))
		{
			relativeTime -= 1.5f / a;
			return baseFactor * Mathf.Pow(relativeTime, 2) + 0.75f;
		}
		if (relativeTime < (2.5f / a))
		{
			relativeTime -= 2.25f / a;
			return baseFactor * Mathf.Pow(relativeTime, 2) + 0.9375f;
		}
		relativeTime -= 2.625f / a;
		return baseFactor * Mathf.Pow(relativeTime, 2) + 0.984375f;
	}
}
