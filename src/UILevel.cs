/*
 * Shows the fight label (Boss, then Elite, otherwise the current level number), refreshed on each
 * enable and at each fight start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevel : MonoBehaviour
{
	public Text Level;

	private void Awake()
	{
		FightController.Instance.OnStartBegan += SetLevel;
	}

	private void OnEnable()
	{
		SetLevel();
	}

	private void SetLevel()
	{
		if (Level != null)
		{
			if (FightController.Instance.IsBossFight)
			{
				Level.text = "Boss";
			}
			else if (FightController.Instance.IsEliteFight)
			{
				Level.text = "Elite";
			}
			else
			{
				Level.text = "Level " + FightController.Instance.LevelCurrent;
			}
		}
	}
}
