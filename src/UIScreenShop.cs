/*
 * Shop list screen tied to one building type. Opening rebuilds the list from scratch with one
 * entry per ListItemsCommand, each set up with the building for AttachedBuildingType. The entries
 * are then positioned and linked by triggers, and the status bar is set to that building's
 * required currency.
 */
using UnityEngine;

public class UIScreenShop : UIScreenList
{
	public BuildingTypes AttachedBuildingType;

	protected override void Open ()
	{
		base.Open ();

		Clear ();

		if (IsActive)
		{
			Building attachedBuilding = SBuildingsContainer.Instance.GetBuilding (AttachedBuildingType);

			for (int i = 0; i < ListItemsCommand.Length; i++)
			{
				Add (i);

				// The explicit cast throws if an item is some other component type; the null check
				// only covers a missing item.
				UIListItemBigShop listItemBigShop = (UIListItemBigShop) GetItem (i);

				if (listItemBigShop != null)
				{
					listItemBigShop.Parent = this;
					listItemBigShop.Setup (ListItemsCommand [i], attachedBuilding);
				}
			}

			RepositionItems ();
			SetTriggers ();

			if (Statusbar != null)
			{
				Statusbar.Setup (this, attachedBuilding.RequiredCurrency, true);
			}

			if (Content != null)
			{
				Content.Parent = this;
				Content.gameObject.SetActive (true);
				Content.CheckScrollable ();

                Content.SetListButtonActive(false);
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

	public override void TriggerOpen ()
	{
		base.TriggerOpen ();

		if (Statusbar != null)
		{
			// The premium shop shows the Crystal and Premium currencies; every other building uses
			// Default for both.
			if (AttachedBuildingType == BuildingTypes.PremiumShop)
			{
				Statusbar.Activate (true, true, true, GameCurrencies.Crystal, GameCurrencies.Premium, false);
			}
			else
			{
				Statusbar.Activate (true, false, true, GameCurrencies.Default, GameCurrencies.Default, false);
			}
		}
	}

	public override void TriggerClose ()
	{
		base.TriggerClose ();

		// Detaches Content from this screen on close.
		Content.Parent = null;

		if (Statusbar != null)
			Statusbar.Deactivate ();
	}
}
