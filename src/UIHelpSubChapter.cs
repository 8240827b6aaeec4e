/*
 * Creates one numbered step of a help chapter from a prefab and fills it with a localized text, an
 * image and an arrow to the next step. Each text key and sprite path is built from the chapter
 * identifier and the zero-based index. Loaded sprites are cached statically under that pair and
 * shared by all steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHelpSubChapter : MonoBehaviour
{
	private const string prefabPath = "Prefabs/UI/Help/panel_SubChapter";
	private static GameObject prefab;
	private static readonly Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();

	private void Setup(int index, string identifier, bool isLast)
	{
		// The label is one-based, so index 0 shows "1)".
		this.GetComponentInDescendantsByName<Text>("txt_Index").text = index + 1 + ")";
		this.GetComponentInDescendantsByName<Language>("txt_Description").SetIdentifier("help_" + identifier + "_Text" + index);
		SetSprite(this.GetComponentInDescendantsByName<Image>("img_Image"), GetImage(index, identifier));
		this.GetComponentInDescendantsByName<Image>("img_Arrow").gameObject.SetActive(!isLast);
	}

	private void SetSprite(UnityEngine.UI.Image img, Sprite spr)
	{
		if (img == null)
		{
			throw new ArgumentNullException("img");
		}
		if (spr == null)
		{
			throw new ArgumentNullException("spr");
		}
		// The layout height keeps the sprite's aspect ratio at the image's current width, and a
		// zero width falls back to 539; a 1078 by 600 sprite then gets scale 0.5 and height 300.
		float scale = img.rectTransform.rect.width / spr.rect.width;
		if (scale == 0f)
		{
			scale = 539f / spr.rect.width;
		}
		LayoutElement layoutElement = this.GetComponentInDescendantsByName<LayoutElement>("img_Image");
		layoutElement.minHeight = spr.rect.height * scale;
		layoutElement.preferredHeight = spr.rect.height * scale;
		img.sprite = spr;
	}

	private static Sprite GetImage(int index, string identifier)
	{
		// A sprite that Resources cannot find is cached as null as well, and SetSprite then throws
		// ArgumentNullException for it.
		string key = identifier + "_" + index;
		if (!images.TryGetValue(key, out Sprite value))
		{
			value = Resources.Load<Sprite>("Art/Help/" + identifier + "/help_" + key);
			images.Add(key, value);
		}
		return value;
	}

	public static UIHelpSubChapter Create(int index, string identifier, bool isLast)
	{
		if (prefab == null)
		{
			prefab = Resources.Load<GameObject>(prefabPath);
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		UIHelpSubChapter subChapter = go.GetComponent<UIHelpSubChapter>();
		subChapter.Setup(index, identifier, isLast);
		return subChapter;
	}
}
