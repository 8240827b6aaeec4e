/*
 * Base for list screens: it instantiates ListItemBigPrefab entries into the content's
 * ListItemsContainer, tracks them in listItems, lays them out vertically and chains their open
 * animations. InitializeCustom must find the UIScreenContent and ScrollRect first, because Add,
 * RepositionItems and subclasses read Content and Scroll. The shop subclass clears, adds items,
 * then calls RepositionItems and SetTriggers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UpgradeTypes = Data.UpgradeTypes;

public abstract class UIScreenList : UIScreen
{
	#region dependencies

	public RectTransform ListItemBigPrefab;
	public UpgradeTypes[] ListItemsCommand;

	#endregion

	#region properties

	public ScrollRect Scroll { get; private set; }
	public UIScreenContent Content { get; private set; }

	#endregion

	#region private vars

	protected List<RectTransform> listItems = new List<RectTransform>();
	private bool listPanelResized;

	#endregion

	#region public vars

	public bool IsListActive { get; protected set; }
	/// <summary>
	/// True only during the first pass of the current state on animator layer 0: normalizedTime 0.4
	/// gives loops 0 and returns true, while 1.2 gives loops 1 and returns false. A disabled
	/// animator gives false.
	/// </summary>
	public bool IsInListAnimation
	{
		get
		{
			Animator animator = this.gameObject.GetComponent<Animator>();
			if (animator.enabled)
			{
				AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(0);
				int loops = (int)Mathf.Floor(animStateInfo.normalizedTime);
				return (animStateInfo.normalizedTime - loops < 1) && (loops <= 0);
			}else{
				return false;
			}
		}
	}

	#endregion

	#region interface

	/// <summary>
	/// Names the item from the screen Identifier and the ListItemsCommand entry at index, so index
	/// must lie within that array; a missing prefab adds nothing.
	/// </summary>
	protected void Add(int index)
	{
		RectTransform intendedPrefab = this.ListItemBigPrefab;

		if (intendedPrefab != null)
		{
			RectTransform rectTransform = GameObject.Instantiate(intendedPrefab);
			rectTransform.SetParent(this.Content.ListItemsContainer);
			rectTransform.localScale = Vector3.one;
			rectTransform.name = "item_" + this.Identifier + this.ListItemsCommand[index];
			rectTransform.GetComponent<UIListItem>().Parent = this;
			listItems.Add(rectTransform);
		}
	}

	public UIListItem GetItem(int index)
	{
		if (index >= 0 && index < listItems.Count)
		{
			RectTransform rectTransform = listItems[index];

			if (rectTransform != null)
			{
				return rectTransform.GetComponent<UIListItem>();
			}
		}

		return null;
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, but the list is emptied at once, so later code
	/// no longer sees the old items.
	/// </summary>
	protected void Clear()
	{
		foreach (RectTransform rectTransform in listItems)
		{
			Destroy(rectTransform.gameObject);
		}
		listItems.Clear();
	}

	/// <summary>
	/// Stacks items top-down with 14 units between them and sizes the container to fit. For heights
	/// 100 and 60 the items land at -50 and -144 and the container becomes 188 high, which includes
	/// one trailing spacing. Only the last item gets IsLast true.
	/// </summary>
	protected void RepositionItems()
	{
		float containerHeight = 0;
		float alignSize = 0;
		float listItemSpacing = 14;

		for (int i = 0; i < listItems.Count; i++)
		{
			alignSize += listItems[i].rect.height / 2;
			listItems[i].anchoredPosition = new Vector2(0, -alignSize);
			containerHeight += listItems[i].rect.height + listItemSpacing;
			alignSize += listItems[i].rect.height / 2 + listItemSpacing;
			listItems[i].GetComponent<UIListItem>().IsLast = (i == listItems.Count - 1);
		}

		Content.ListItemsContainer.sizeDelta = new Vector2(Content.ListItemsContainer.sizeDelta.x, containerHeight);
		Content.ListItemsContainer.anchoredPosition = new Vector2(0, -Content.ListItemsContainer.rect.height / 2);

		// The first call grows panel_List by 130 and moves it down by 65; later calls leave it, so
		// the change does not accumulate.
		if (!listPanelResized)
		{
			this.Scroll.GetComponentInDescendantsByName<RectTransform>("panel_List").sizeDelta += new Vector2(0, 130);
			RectTransform listTransform = this.Scroll.GetComponentInDescendantsByName<RectTransform>("panel_List");
			listTransform.localPosition += new Vector3(0, -65, 0);
			listPanelResized = true;
		}

		Content.CheckScrollable();
	}

	#endregion

	#region virtual

	/// <summary>
	/// Refreshes each item carrying a UIListItemBig or UIListItemBigShop; an item with both
	/// components is refreshed once per component.
	/// </summary>
	protected override void RefreshContent()
    {
        base.RefreshContent();

        foreach (RectTransform rectTransform in listItems)
        {
            var listItemBig = rectTransform.GetComponent<UIListItemBig>();
            if (listItemBig != null)
                listItemBig.Refresh();

            var listItemBigShop = rectTransform.GetComponent<UIListItemBigShop>();
            if (listItemBigShop != null)
                listItemBigShop.Refresh();

        }
    }

	/// <summary>
	/// Only the first item is refreshed and animated here; SetTriggers links each item's
	/// TriggerItem to the next item's Animator.
	/// </summary>
	public void TriggerListToOpen()
	{
		if(listItems.Count > 0)
		{
			listItems[0].GetComponent<UIListItem>().Refresh();
			listItems[0].GetComponent<Animator>().enabled = true;
			listItems[0].GetComponent<Animator>().Play("MoveIn");

			IsListActive = true;
		}
	}

	public void TriggerListToClose()
	{
		if(listItems.Count > 0)
		{
			listItems[0].GetComponent<Animator>().Play("MoveOut");

			IsListActive = false;
		}
	}

	/// <summary>
	/// Links item i's TriggerItem to item i+1's Animator; the last item is not visited, and a list
	/// of zero or one items sets nothing.
	/// </summary>
	protected void SetTriggers()
	{
		for (int i = 0; i < listItems.Count - 1; i++)
		{
			TriggerItem trigger = listItems[i].GetComponent<TriggerItem>();

			trigger.ToTrigger = listItems[i + 1].GetComponent<Animator>();
			trigger.IsFirst = (i == 0);
			trigger.IsLast = (i == listItems.Count);
		}
	}

	/// <summary>
	/// Searches inactive children too and throws if either the content or the scroll is missing,
	/// since the list methods need both.
	/// </summary>
	protected override void InitializeCustom()
	{
		this.Content = this.GetComponentInChildren<UIScreenContent>(true);
		if (this.Content == null) { throw new System.Exception("Unable to find screen content for " + this); }

		this.Scroll = this.Content.GetComponentInChildren<ScrollRect>(true);
		if (this.Scroll == null) { throw new System.Exception("Unable to find scroll for " + this); }

		this.Content.RenameButtons(this.Identifier);
	}

	#endregion
}
