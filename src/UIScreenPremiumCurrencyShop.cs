/*
 * Premium currency shop list: each open rebuilds one list item per payment item, sets each up with
 * its index and a localization identifier, then lays them out and chains their animations. Opening
 * and closing also show and hide the content object and the status bar, when one is assigned.
 */
using UnityEngine;

public class UIScreenPremiumCurrencyShop : UIScreenList {

	#region properties
	#endregion

	#region dependencies
	#endregion

	#region data
	#endregion

	#region private vars
	#endregion

	#region public vars
	#endregion

	#region Mono

	/// <summary>
	/// Hides the base Instance with new; set in Awake.
	/// </summary>
	public new static UIScreenPremiumCurrencyShop Instance = null;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	void Update()
	{

	}
	#endregion

	#region instance
	#endregion

	#region data
	#endregion

	#region UIScreen

	public override void TriggerOpen()
	{
		base.TriggerOpen();
		this.Content.Parent = this;
		this.Content.gameObject.SetActive(true);

		if (this.Statusbar != null)
		{
			this.Statusbar.Activate(true, false, true, GameCurrencies.Premium, GameCurrencies.Default, false);
		}
	}

	public override void TriggerClose()
	{
		base.TriggerClose();

		this.Content.TriggerClose();

		if (this.Statusbar != null)
		{
			this.Statusbar.Deactivate();
		}
	}

	protected override void Open()
	{
		base.Open();

		this.Clear();

		// Items are built only when IsActive is true after base.Open.
		if (this.IsActive)
		{
			if (this.Content != null)
			{
				this.Content.CheckScrollable();
				this.Content.SetListButtonActive(false);
			}

			for (int i = 0; i < PaymentController.Instance.PaymentItems.Count; i++)
			{
				AddItem(i);
				UIListItemBigPremiumCurrencyShop item = (UIListItemBigPremiumCurrencyShop)GetItem(i);
				if (item != null)
				{
					item.Parent = this;
					item.Setup(i);
				}
			}

			RepositionItems();
			SetTriggers();
		}
	}

	public override void Close()
	{
		base.Close();
		this.Clear();

		if (this.Content != null)
		{
			this.Content.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike the base Add, names items by package index and sets their Language identifier to
	/// premiumPackage plus the index. It repositions after every add, and Open repositions once
	/// more after the loop.
	/// </summary>
	private void AddItem(int index)
	{
		RectTransform intendedPrefab = this.ListItemBigPrefab;

		if (intendedPrefab != null)
		{
			RectTransform rectTransform = GameObject.Instantiate(intendedPrefab);
			rectTransform.SetParent(this.Content.ListItemsContainer);
			rectTransform.localScale = Vector3.one;
			rectTransform.name = "item_paymentpackage_" + index;
			rectTransform.GetComponent<UIListItem>().Parent = this;
			rectTransform.GetComponentInChildren<Language>().SetIdentifier("premiumPackage" + index);
			listItems.Add(rectTransform);
		}

		RepositionItems();
	}

	protected override void InitializeCustom()
	{
        base.InitializeCustom();
	}
	#endregion
}
