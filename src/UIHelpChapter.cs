/*
 * Builds one collapsible chapter of the help screen from a prefab. Create loads the prefab once,
 * instantiates it and calls Setup, which sets the localized title and adds one hidden sub-chapter
 * panel per entry as a child of the chapter. Open then shows the chapter and all its sub-chapters
 * and switches the header arrow to its active sprite. The two arrow sprites are loaded once per
 * state and shared by every chapter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHelpChapter : MonoBehaviour
{
	private const string prefabPath = "Prefabs/UI/Help/panel_HelpChapter";
	private static GameObject prefab;
	private static readonly Dictionary<bool, Sprite> arrows = new Dictionary<bool, Sprite>();
	private bool isOpen;
	private List<UIHelpSubChapter> subChapters = new List<UIHelpSubChapter>();

	public global::UIScreenHelp.Chapter Chapter { get; private set; }

	private void Awake()
	{
		isOpen = false;
		base.GetComponentInChildren<Button>().enabled = false;
	}

	public void Open()
	{
		base.gameObject.SetActive(true);
		subChapters.ForEach(delegate(UIHelpSubChapter s)
		{
			s.gameObject.SetActive(true);
		});
		SetArrow(true);
	}

	private void OnClick()
	{
		isOpen = !isOpen;
	}

	private void SetArrow(bool active)
	{
		// The arrow is looked up under child 0 only, so the header must stay the first child;
		// Setup appends the sub-chapters after it.
		base.transform.GetChild(0).GetComponentInDescendantsByName<Image>("img_Arrow").sprite = GetArrow(active);
	}

	private void Setup(global::UIScreenHelp.Chapter chapter)
	{
		if (chapter == null)
		{
			throw new ArgumentNullException("chapter");
		}
		Chapter = chapter;
		this.GetComponentInDescendantsByName<Language>("txt_FeatureTitle").SetIdentifier("help_" + chapter.Identifier + "_Title");
		for (int i = 0; i < chapter.SubChapterCount; i++)
		{
			// Only the last entry gets isLast true, so with a count of 3, indices 0 and 1 keep
			// their arrow to the next step and index 2 hides it.
			UIHelpSubChapter subChapter = UIHelpSubChapter.Create(i, chapter.Identifier, i >= chapter.SubChapterCount - 1);
			subChapter.transform.SetParent(base.transform, false);
			subChapter.transform.localScale = Vector3.one;
			subChapter.gameObject.SetActive(false);
			subChapters.Add(subChapter);
		}
		SetArrow(isOpen);
	}

	public static UIHelpChapter Create(global::UIScreenHelp.Chapter chapter)
	{
		if (chapter == null)
		{
			throw new ArgumentNullException("chapter");
		}
		if (prefab == null)
		{
			prefab = Resources.Load<GameObject>(prefabPath);
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		UIHelpChapter helpChapter = go.GetComponent<UIHelpChapter>();
		helpChapter.Setup(chapter);
		return helpChapter;
	}

	private static Sprite GetArrow(bool active)
	{
		if (!arrows.TryGetValue(active, out Sprite value))
		{
			value = Resources.Load<Sprite>("Art/Help/helpArrow" + (active ? "Active" : "Inactive"));
			arrows.Add(active, value);
		}
		return value;
	}
}
