/*
 * Draws the enemy's resistance split as colored segments packed left to right across FillBars,
 * each as wide as its channel's weight at the current level. It refreshes on enable and on each
 * level index change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResistanceBar : MonoBehaviour
{
	public RectTransform FillBars;

	public Image[] Fills;

	private float Width => FillBars.rect.width;

	private float Height => FillBars.rect.height;

	public void Refresh(int levelIndex)
	{
		DataFight dataFight = FightController.Instance.DataFight;
		Dictionary<Entity.DamageChannel, float> weights = new Dictionary<Entity.DamageChannel, float>();
		foreach (ResistanceWeight enemyResistance in dataFight.EnemyResistances)
		{
			// Each channel may appear only once, since Add throws on a duplicate key.
			weights.Add(enemyResistance.Channel, enemyResistance.GetWeight(FightController.Instance.LevelCurrent));
		}
		float placedWidth = 0f;
		float weight = 0f;
		Vector2 position = Vector2.zero;
		Entity.DamageChannel channel = Entity.DamageChannel.Fire;
		for (int i = 0; i < Fills.Length; i++)
		{
			foreach (Entity.DamageChannel value in Enum.GetValues(typeof(Entity.DamageChannel)))
			{
				// A fill whose name matches no channel reuses the previous fill's channel, or Fire
				// for the first.
				if (Fills[i].name.Contains(value.ToString()))
				{
					channel = value;
					break;
				}
			}
			if (weights.TryGetValue(channel, out weight))
			{
				Fills[i].color = Colors.GetColorForDamageChannel(channel);
				Fills[i].rectTransform.sizeDelta = new Vector2(weight * Width, 1f);
				position = Fills[i].rectTransform.anchoredPosition;
				// Places each fill after those already placed; with width 200 and weights 0.25 and
				// 0.75, fills of 50 and 150 land at x -75 and 25.
				position.x = (0f - Width) / 2f + placedWidth + Fills[i].rectTransform.rect.width / 2f;
				Fills[i].rectTransform.anchoredPosition = position;
				placedWidth += Fills[i].rectTransform.rect.width;
			}
		}
	}

	private void OnEnable()
	{
		Refresh(0);
	}

	private void Awake()
	{
		FightController.Instance.OnLevelIndexChanged += Refresh;
	}

	private void OnDestroy()
	{
		FightController.Instance.OnLevelIndexChanged -= Refresh;
	}
}
