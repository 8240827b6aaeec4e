/*
 * Popup for a bonus item. Initialization finds the item view, the currency image, the upgrade and
 * trash buttons and three modifier slots, and throws if any required part is missing. Setup fills
 * the item and its modifier rows and pauses the fight. Both buttons end in OnTrash, which discards
 * the pending item, disables the calling overlay, closes the popup and resumes the fight.
 */
using CraftClicker.Bonus;
using Pool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupStackItem : UIPopup
{
    private UIBonusItem bonusItem = null;
    
    private Image currency = null;
    /// <summary>
    /// Keyed by slot index 0 to 2, one per "panel_Effect_" child.
    /// </summary>
    private Dictionary<int, RectTransform> modifiers = new Dictionary<int, RectTransform>();

    private UIOverlay caller;

    protected override void InitializeCustom()
    {
        bonusItem = ComponentExtension.GetComponentInDescendantsByName<UIBonusItem>(this, "panel_BonusItem");
        if (bonusItem == null)
        {
            throw new System.NullReferenceException("bonusItem");
        }

        currency = ComponentExtension.GetComponentInDescendantsByName<Image>(this, "img_Currency");
        if (currency == null)
        {
            throw new System.NullReferenceException("currency");
        }

        Button btnUpgradeStack = ComponentExtension.GetComponentInDescendantsByName<Button>(this, "btn_UpgradeStack");
        if (btnUpgradeStack == null)
        {
            throw new System.NullReferenceException("btn_UpgradeStack");
        }

        Button btnTrash = ComponentExtension.GetComponentInDescendantsByName<Button>(this, "btn_Trash");
        if (btnTrash == null)
        {
            throw new System.NullReferenceException("btn_Trash");
        }

        // Cleared first so that Add doesn't throw on a repeated key if initialization runs again.
        modifiers.Clear();
        for (int i = 0; i < 3; i++)
        {
            modifiers.Add(i, ComponentExtension.GetComponentInDescendantsByName<RectTransform>(this, "panel_Effect_" + i));
        }
        btnUpgradeStack.onClick.AddListener(OnUpgradeStack);
        btnTrash.onClick.AddListener(OnTrash);
    }

    /// <summary>
    /// Needs initialization done first, since it uses bonusItem and modifiers.
    /// </summary>
    public void Setup(UIOverlay caller, BonusItemData data)
    {
        this.caller = caller;
        bonusItem.Setup(data);

        foreach (KeyValuePair<int, RectTransform> pair in modifiers)
        {
            // A slot is shown only if the item has a modifier at that index. With two modifiers,
            // slots 0 and 1 are filled and slot 2 is hidden.
            if (data.AvailableModifiers.Length > pair.Key)
            {
                ComponentExtension.GetComponentInDescendantsByName<Text>(pair.Value, "txt_ModifierValue").gameObject.SetActive(true);
                ComponentExtension.GetComponentInDescendantsByName<Language>(pair.Value, "txt_ModifierDescription").gameObject.SetActive(true);

                // The value is the modifier's bonus at the item's level with a plus sign. The
                // description is keyed "modifier_" plus the modifier name.
                ComponentExtension.GetComponentInDescendantsByName<Text>(pair.Value, "txt_ModifierValue").text = "+" + data.AvailableModifiers[pair.Key].GetBonus(data.Level);
                ComponentExtension.GetComponentInDescendantsByName<Language>(pair.Value, "txt_ModifierDescription").SetIdentifier("modifier_" + data.AvailableModifiers[pair.Key].Name);
            }
            else
            {
                ComponentExtension.GetComponentInDescendantsByName<Text>(pair.Value, "txt_ModifierValue").gameObject.SetActive(false);
                ComponentExtension.GetComponentInDescendantsByName<Language>(pair.Value, "txt_ModifierDescription").gameObject.SetActive(false);
            }
        }

        // The fight stays paused until OnTrash resumes it.
        FightController.Instance.Pause();
    }

    private void OnUpgradeStack()
    {
        // After the stack is upgraded, the temporary item is added to both the item list and the
        // stacked list. OnTrash then discards the temporary and closes.
        SBonusItemDataContainer.Instance.UpgradeStack();
        SBonusItemDataContainer.Instance.Add(SBonusItemDataContainer.Instance.Temporary);
        SBonusItemDataContainer.Instance.AddToStacked(SBonusItemDataContainer.Instance.Temporary);
        OnTrash();
    }

    private void OnTrash()
    {
        SBonusItemDataContainer.Instance.ThrowAway();
        caller.Disable();
        Close();

        FightController.Instance.Resume();
    }
}
