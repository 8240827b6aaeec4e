/*
 * Eases a Slider toward a target Value: Update moves it 15% of the remaining gap each frame, and
 * SetValue decides whether a new target jumps or eases.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFillbar : MonoBehaviour
{
	public Slider ControlledSlider
	{
		get;
		private set;
	}

	public float Value
	{
		get;
		set;
	}

	private void OnEnable()
	{
		if (ControlledSlider == null)
		{
			ControlledSlider = GetComponent<Slider>();
		}
	}

	private void Update()
	{
		if (ControlledSlider != null && ControlledSlider.value != Value)
		{
			ControlledSlider.value = Mathf.Lerp(ControlledSlider.value, Value, 0.15f);
			// Snaps to the target once within 5E-07, so the easing stops instead of creeping
			// forever.
			if (Mathf.Abs(ControlledSlider.value - Value) <= 5E-07f)
			{
				ControlledSlider.value = Value;
			}
		}
	}

	private void SetLerped(float destinationValue)
	{
		Value = destinationValue;
	}

	public void SetValue(float value)
	{
		if (ControlledSlider != null)
		{
			// Decreases, and values of 1 or more, jump at once; an increase below 1, such as 0.2
			// to 0.5, eases in.
			if (value < Value)
			{
				ControlledSlider.value = value;
			}
			else if (value >= 1f)
			{
				ControlledSlider.value = value;
			}
			Value = value;
		}
	}

	public void SetText(string text)
	{
		GetComponentInChildren<Text>().text = text;
	}

	public void FastForward(bool enabled)
	{
		transform.GetChild(3).gameObject.SetActive(enabled);
	}
}
