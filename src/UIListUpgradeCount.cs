/*
 * Selector for how many levels a purchase buys: it builds one clickable label per step (x1, x5,
 * x10, Max) in the grid and highlights the chosen one. It also moves an indicator to that slot and
 * passes the count to the parent screen. On enable the labels are created once and the selection
 * is restored from UIScreen.UpgradeTimesCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIListUpgradeCount : MonoBehaviour
{
	// -------------------------------------------------
	// Constants
	// -------------------------------------------------
	static readonly Color colorActive = new Color(1f, 1f, 1f, 1f);
	static readonly Color colorInactive = new Color(0.185f, 0.059f, 0.027f, 1f);

	/// <summary>
	/// Step order matters: indexes 0 to 3 map to these labels, and the last one is Max.
	/// </summary>
	static readonly string[] supportedSteps = { "x1", "x5", "x10", "Max" };

	// -------------------------------------------------
	// Editor Variables
	// -------------------------------------------------
	public GridLayoutGroup GridLayout;

	public Text UpgradeCountText;
	public RectTransform UpgradeCountIndicator;
	/// <summary>
	/// The indicator's x position is -120 plus 80 per index, so x10 (index 2) sits at 40.
	/// </summary>
	private const float UpgradeCountIndicatorInitialPosX = -120f;
	private const float UpgradeCountIndicatorDistanceStep = 80f;

	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	public  UIScreen Parent { get; set; }

	// -------------------------------------------------
	// Variables
	// -------------------------------------------------
	List<Text> supportedStepsUI = new List<Text>();

	// -------------------------------------------------
	// Enable / Disable
	// -------------------------------------------------
	protected void OnEnable()
	{
		InitializeSupportedTypes();

		// Any count other than 1, 5 or 10, including 0, selects Max.
		int upgradeIndex = supportedSteps.Length - 1;

		switch (UIScreen.UpgradeTimesCount)
		{
		case 1:
			upgradeIndex = 0;
			break;
		case 5:
			upgradeIndex = 1;
			break;
		case 10:
			upgradeIndex = 2;
			break;
		}

		ChangeUpgradeTimesValue(upgradeIndex);
	}

	protected void OnDisable()
	{
	}

	// -------------------------------------------------
	// Methods
	// -------------------------------------------------
	private void InitializeSupportedTypes()
	{
		// Labels are built once; later enables reuse them.
		if(supportedStepsUI.Count == 0)
		{
			for(int i = 0; i < supportedSteps.Length; i++)
			{
				GameObject stepGo = new GameObject("upgradeStep_" + supportedSteps[i]);
				stepGo.transform.SetParent(this.GridLayout.transform);
				// SetParent keeps world scale by default, so local scale is reset to one
				// afterwards.
				stepGo.transform.localScale = Vector3.one;

				Text text = stepGo.AddComponent<Text> ();
                text.text = supportedSteps[i];
                text.alignment = TextAnchor.MiddleCenter;
                text.fontSize = 32;
                text.font = Resources.Load<Font>("Fonts/Amaranth-Bold");
                text.color = colorInactive;

                Outline outline = stepGo.AddComponent<Outline>();
                outline.effectDistance = new Vector2(1, 1);
                outline.effectColor = new Color(0.184f, 0.071f, 0.01f, 1f);

                Button b = stepGo.AddComponent<Button>();
				// A copy of i per iteration so each listener keeps its own index.
				int upgradeIndex = i;
				b.onClick.AddListener(delegate
				{
					ChangeUpgradeTimesValue(upgradeIndex);
				});

                this.supportedStepsUI.Add(text);
            }
		}
	}

	void ChangeUpgradeTimesValue(int upgradeIndex)
	{
		for (int j = 0; j < supportedStepsUI.Count; j++)
		{
			// The selected label grows to 41 (32 times 1.3, truncated), turns white and gets its
			// outline.
			supportedStepsUI[j].fontSize = j == upgradeIndex ? (int)(32 * 1.3f) : 32;
			supportedStepsUI[j].color = j == upgradeIndex ? colorActive : colorInactive;
			supportedStepsUI[j].GetComponent<Outline>().enabled = j == upgradeIndex;
		}

		if (Parent != null)
		{
			// Max sends 0; other steps strip the x and parse the rest, so "x5" gives 5.
			Parent.UpgradeTimes = upgradeIndex == supportedSteps.Length - 1 ? 0 : int.Parse (supportedSteps[upgradeIndex].Replace ("x", string.Empty));
		}

		if (UpgradeCountIndicator != null)
		{
            UpgradeCountIndicator.localPosition = new Vector3(UpgradeCountIndicatorInitialPosX + (upgradeIndex * UpgradeCountIndicatorDistanceStep), UpgradeCountIndicator.localPosition.y, UpgradeCountIndicator.localPosition.z);
		}

        if (UpgradeCountText != null)
		{
			UpgradeCountText.text = supportedSteps[upgradeIndex];
		}
	}

	void ClearSupportedTypes()
	{
		// Destroys the label objects and empties the list, so InitializeSupportedTypes would build
		// them again.
		foreach (var stepText in supportedStepsUI)
		{
            Destroy(stepText.gameObject);
		}

		supportedStepsUI.Clear();
	}
}
