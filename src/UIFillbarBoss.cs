/*
 * Lays out the colored segments of a boss fill bar on each enable. It caches the first child's
 * children as segments. It colors each segment by the monster type found in its name, and places
 * the segments side by side starting from the container's left edge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIFillbarBoss : MonoBehaviour
{
	private RectTransform fillContainer;

	private RectTransform[] fills;

	private void OnEnable()
	{
		Refresh();
	}

	private void OnDisable()
	{
	}

	private void Initialize()
	{
		if (fillContainer == null)
		{
			fillContainer = (RectTransform)base.transform.GetChild(0);
		}
		if (fills == null && fillContainer != null)
		{
			fills = new RectTransform[fillContainer.childCount];
			for (int i = 0; i < fills.Length; i++)
			{
				fills[i] = (RectTransform)fillContainer.GetChild(i);
			}
		}
	}

	private void Refresh()
	{
		Initialize();
		Vector2 sizeDelta = default(Vector2);
		Vector2 anchoredPosition = Vector2.zero;
		anchoredPosition.x = (0f - fillContainer.rect.width) / 2f;
		MonsterTypes fillType = MonsterTypes.Fire;
		Array values = Enum.GetValues(typeof(MonsterTypes));
		for (int i = 0; i < fills.Length; i++)
		{
			foreach (MonsterTypes type in values)
			{
				// The match ignores case; a segment matching no type keeps the previous segment's
				// type, or Fire for the first one.
				if (fills[i].name.ToLower().Contains(type.ToString().ToLower()))
				{
					fillType = type;
					break;
				}
			}
			fills[i].GetComponent<Image>().color = Colors.GetColorForMonsterType(fillType);
			float fillWidth = 0f;
			sizeDelta = fills[i].sizeDelta;
			sizeDelta.x = fillWidth;
			fills[i].sizeDelta = sizeDelta;
			// Advancing by half a width before and after placing centers each segment in its own
			// slot.
			anchoredPosition.x += fillWidth / 2f;
			fills[i].anchoredPosition = anchoredPosition;
			anchoredPosition.x += fillWidth / 2f;
		}
	}
}
