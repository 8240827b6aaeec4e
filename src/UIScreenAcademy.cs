/*
 * Academy list screen. Opening builds one big list item per ListItemsCommand entry, each set up
 * with that command and the building of AttachedBuildingType. It then lays out the items and sets
 * up the statusbar for RequiredCurrency. Closing clears the items and hides the Content panel.
 */
using UnityEngine;
using UnityEngine.UI;

// SHARED - COMPONENT used on the academy screen gameobject
// => LIST SCREEN
//    => LIST ITEM (owned by this)
//       => Academy item list (owned by this -> parent to this)
public class UIScreenAcademy : UIScreenList
{
    public BuildingTypes AttachedBuildingType;
    public GameCurrencies RequiredCurrency;

    public override void TriggerOpen()
    {
        base.TriggerOpen();

        Content.Parent = this;
        Content.gameObject.SetActive(true);

        if (Statusbar != null)
            Statusbar.Activate(true, false, true, GameCurrencies.Default, GameCurrencies.Default);
    }

    public override void TriggerClose()
    {
        base.TriggerClose();

        Content.TriggerClose();

        if (Statusbar != null)
            Statusbar.Deactivate();
    }

    protected override void Open()
    {
        base.Open();

        Clear();

        // Items are built only when IsActive is set. Otherwise the list stays empty after Clear.
        if (IsActive)
        {
            for (int i = 0; i < ListItemsCommand.Length; i++)
            {
                Add(i);

                // A direct cast, so an item of another type throws instead of giving null.
                UIListItemBig listItem = (UIListItemBig)GetItem(i);
                if (listItem != null)
                {
                    listItem.Parent = this;
                    listItem.Setup(ListItemsCommand[i], SBuildingsContainer.Instance.GetBuilding(AttachedBuildingType));
                }
            }

            RepositionItems();
            SetTriggers();

            if (Statusbar != null)
            {
                Statusbar.Setup(this, RequiredCurrency, true);
            }

            if (Content != null)
            {
                Content.CheckScrollable();
                Content.SetListButtonActive(false);
            }
        }
    }

    public override void Close()
    {
        base.Close();

        Clear();

        if (Content != null)
            Content.gameObject.SetActive(false);
    }
}
