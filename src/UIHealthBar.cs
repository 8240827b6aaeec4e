/*
 * Animated health bar with an optional shield bar. The ToValue properties set targets. Update
 * eases the displayed values 15% of the gap per frame and scales each bar from the width captured
 * in Awake. The Set methods jump straight to a value. The health color blends from Empty to Full
 * with the displayed value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHealthBar : MonoBehaviour
{
	private static readonly Color Full = GameUtility.ParseColor(186, 255, 81, 256);

	private static readonly Color Empty = GameUtility.ParseColor(209, 78, 78, 256);

	public bool HasShield;

	public Image ImageHealthbar;

	public Image ImageShieldbar;

	public RectTransform RectHealthbar;

	public RectTransform RectShieldbar;

	private float initialHealthbarWidth;

	private float initialShieldbarWidth;

	private float valueHealth;

	private float valueShield;

	private float toValueHealth;

	private float toValueShield;

	private float lerpSpeed = 0.15f;

	public float ToValueHealth
	{
		get
		{
			return toValueHealth;
		}
		set
		{
			// Nonzero targets are raised to at least 0.01, so a nearly dead entity still shows a
			// sliver; for example 0.003 becomes 0.01, while exactly 0 stays empty.
			toValueHealth = ((value != 0f) ? Mathf.Max(0.01f, value) : 0f);
			// The color uses the displayed value rather than the new target; Update recolors as
			// the value moves.
			ImageHealthbar.GetComponent<Image>().color = Color.Lerp(Empty, Full, valueHealth);
		}
	}

	public float ToValueShield
	{
		get
		{
			return toValueShield;
		}
		set
		{
			toValueShield = ((value != 0f) ? Mathf.Max(0.01f, value) : 0f);
		}
	}

	public void Awake()
	{
		// Widths are captured once here, so each bar's authored width stands for a value of 1.
		initialHealthbarWidth = RectHealthbar.sizeDelta.x;
		if (HasShield)
		{
			initialShieldbarWidth = RectShieldbar.sizeDelta.x;
		}
	}

	private void Update()
	{
		if (valueHealth != ToValueHealth)
		{
			valueHealth = Mathf.Lerp(valueHealth, ToValueHealth, lerpSpeed);
			// Snaps when within 0.005 so the easing ends.
			if (Mathf.Abs(valueHealth - ToValueHealth) < 0.005f)
			{
				valueHealth = ToValueHealth;
			}
			ImageHealthbar.GetComponent<Image>().color = Color.Lerp(Empty, Full, valueHealth);
			RectHealthbar.sizeDelta = new Vector2(initialHealthbarWidth * valueHealth, RectHealthbar.sizeDelta.y);
		}
		if (HasShield && valueShield != ToValueShield)
		{
			valueShield = Mathf.Lerp(valueShield, ToValueShield, lerpSpeed);
			if (Mathf.Abs(valueShield - ToValueShield) < 0.005f)
			{
				valueShield = ToValueShield;
			}
			RectShieldbar.sizeDelta = new Vector2(initialShieldbarWidth * valueShield, RectShieldbar.sizeDelta.y);
		}
	}

	public void SetHealthValue(float value)
	{
		toValueHealth = value;
		valueHealth = value;
		ImageHealthbar.GetComponent<Image>().color = Color.Lerp(Empty, Full, valueHealth);
		RectHealthbar.sizeDelta = new Vector2(initialHealthbarWidth * valueHealth, RectHealthbar.sizeDelta.y);
	}

	public void SetShieldValue(float value)
	{
		toValueShield = value;
		valueShield = value;
		RectShieldbar.sizeDelta = new Vector2(initialShieldbarWidth * valueShield, RectShieldbar.sizeDelta.y);
	}
}
