/*
 * Trap shop screen that builds one list item per DataTraps entry from a prefab loaded from
 * Resources. Open clears the old items, creates and sets up new ones under Content's container,
 * and stacks them vertically. It also links each item's TriggerItem to the next item's Animator.
 * InitializeCustom must find Content and its ScrollRect, because Open, TriggerOpen and AddItem use
 * Content without checking it. TriggerListToOpen and TriggerListToClose animate only the first
 * item.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class UIScreenTrapShop : UIScreen
{
	private RectTransform itemBig = null;

	private List<RectTransform> items = new List<RectTransform> ();

	public bool IsListActive
	{
		get;
		private set;
	}

	public UIScreenContent Content
	{
		get;
		private set;
	}

	public ScrollRect Scroller
	{
		get;
		private set;
	}

	private void Awake()
	{
		base.Awake ();

		if (itemBig == null)
			itemBig = Resources.Load<RectTransform>("Prefabs/UI/ListItems/panel_ItemBig_Trap");
	}

	public override void TriggerOpen ()
	{
		base.TriggerOpen ();

		Content.Parent = this;
		Content.gameObject.SetActive (true);

        Content.SetListButtonActive(false);

		if (Statusbar != null)
		{
			Statusbar.Activate (true, true, true, GameCurrencies.Crystal, GameCurrencies.Premium, false);
		}
	}

	public override void TriggerClose ()
	{
		base.TriggerClose ();

		Content.TriggerClose ();

		if (Statusbar != null)
        {
            Statusbar.Deactivate();
            // Hands the status bar back to the fight view when this screen closes.
            UIFight.Instance.ShowStatusbar();
        }
	}

	public void TriggerListToOpen()
	{
		if (items.Count > 0)
		{
			// Only item 0 is refreshed and animated; its Animator is enabled before Play so the
			// animation can run.
			items [0].GetComponent<UIListItemTrap> ().Refresh ();
			items [0].GetComponent<Animator> ().enabled = true;
			items [0].GetComponent<Animator> ().Play ("MoveIn");

			IsListActive = true;
		}
	}

	public void TriggerListToClose()
	{
		if (items.Count > 0)
		{
			items [0].GetComponent<Animator> ().Play ("MoveOut");

			IsListActive = false;
		}
	}

	protected void SetTriggers()
	{
		for (int i = 0; i < items.Count - 1; i++)
		{
			TriggerItem triggerItem = items [i].GetComponent<TriggerItem> ();
			// Every item except the last gets the next item's Animator.
			triggerItem.ToTrigger = items [i + 1].GetComponent<Animator> ();
			triggerItem.IsFirst = i == 0;
			triggerItem.IsLast = i == items.Count;
		}
	}

	protected override void Open()
	{
		base.Open ();

		Clear ();

		if (IsActive)
		{
			Setup();
			RepositionItems();
			SetTriggers ();

			if (Statusbar != null)
			{
				Statusbar.Setup (this, GameCurrencies.Crystal, true);
				Statusbar.Activate (true, true, true, GameCurrencies.Crystal, GameCurrencies.Premium, false);
			}

			if (Content != null)
			{
				Content.CheckScrollable ();
			}
		}
	}

	public override void Close ()
	{
		base.Close ();

		Clear ();

		if (Content != null)
		{
			Content.gameObject.SetActive (false);
		}
	}

	private void AddItem(int index)
	{
		if (itemBig != null)
		{
			RectTransform rt = Object.Instantiate<RectTransform>(itemBig);
			rt.SetParent (Content.ListItemsContainer);
			rt.localScale = Vector3.one;
			rt.name = "panel_TrapItem" + index;

			items.Add (rt);
		}
	}

	protected override void InitializeCustom()
	{
		Content = GetComponentInChildren<UIScreenContent> (true);

		if (Content == null)
		{
			// Throwing here stops initialization, since later code uses Content and Scroller
			// without null checks.
			throw new System.Exception ("Unable to find Content! " + this);
		}

		Scroller = Content.GetComponentInChildren<ScrollRect> (true);

		if (Scroller == null)
		{
			throw new System.Exception ("Unable to find Scroller! " + this);
		}

		Scroller.content = Content.transform as RectTransform;
	}

	private void Setup()
    {
		for (int i = 0; i < DataTraps.Instance.Traps.Count; i++)
		{
			AddItem(i);
		}

        for (int i = 0; i < items.Count; i++)
        {
			// Items and traps match by index because AddItem appends in order. This loop runs over
			// items, so it does nothing if no items were created.
			items[i].GetComponent<UIListItemTrap>().Setup(this, DataTraps.Instance.Traps[i]);
		}
	}

    private void Refresh()
    {

    }

	protected void Clear()  
	{
		// Destroy removes the GameObjects later in the frame, while clearing the list drops the
		// references at once.
		foreach (RectTransform item in items) 
			Destroy (item.gameObject);
		
		items.Clear();
	}

	protected void RepositionItems()
	{
		float height = 0f;
		float offset = 0f;
		float space = 14f;

		Vector2 position;

		for (int i = 0; i < items.Count; i++)
		{
			position = items[i].anchoredPosition;

			// Items stack downward, each centred at the running offset. For two items 100 high
			// with 14 spacing, item 0 sits at y = -50, item 1 at y = -164, and the height totals
			// 228 including a trailing gap.
			offset += items[i].rect.height / 2f;
			position.x = 0f;
			position.y = -offset;

			height += items[i].rect.height + space;
			offset += items[i].rect.height / 2f + space;

			items[i].anchoredPosition = position;

			items[i].GetComponent<UIListItemTrap>().IsLast = i == items.Count - 1;
		}

		// The container is resized to the total height and moved down by half its rect height.
		Content.ListItemsContainer.sizeDelta = new Vector2 (Content.ListItemsContainer.sizeDelta.x, height);
		Content.ListItemsContainer.anchoredPosition = new Vector2 (0f, -Content.ListItemsContainer.rect.height / 2f);
	}
}
