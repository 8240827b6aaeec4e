/*
 * Fills a tooltip panel from a bonus item: localized name, description and level, plus one line
 * per modifier showing its bonus at the item's level. With obscureModifiers set, the values are
 * blanked and every modifier label shows the obscured text. Confirming deletion removes the item's
 * data from its container and rebuilds the item screen.
 */
using UnityEngine;
using UnityEngine.UI;
using CraftClicker.Bonus;

public class UIBonusItemTooltip : MonoBehaviour
{
    public Image icon;
    public Language languageName;
    public Language languageLevel;
    public Text textLevel;
    public Text[] textModifierValues;
    public Text[] textModifierTexts;
    public Language[] languageModifierTexts;
    public Language[] languageModifierLockedTexts;
    public Language languageDescription;
    private UIBonusItem bonusItem;

    public GameObject DeleteConfirmationPanel;

    public void Setup(UIBonusItem bonusItem, bool obscureModifiers)
    {
        icon.sprite = bonusItem.Data.Icon;
        languageName.SetIdentifier("item_" + bonusItem.Data.Name);

        // Locked labels are hidden first, so only the current item's locked modifiers show them
        // again below.
        for (int i = 0; i < languageModifierLockedTexts.Length; i++)
        {
            languageModifierLockedTexts[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < textModifierValues.Length; i++)
        {
            if (obscureModifiers)
            {
                textModifierValues[i].text = string.Empty;
            }
            else
            {
                textModifierValues[i].gameObject.SetActive(true);
                int value = (int)bonusItem.Data.Modifiers[i].GetBonus(bonusItem.Data.Level);
                bool isReduction = bonusItem.Data.Modifiers[i].IsReduction;
                string unit = bonusItem.Data.Modifiers[i].Unit;
                // Example: a bonus of 5 with unit "%" shows "+5%", or "-5%" if the modifier is a
                // reduction. A bonus of 0 shows "0%" with no sign.
                textModifierValues[i].text = (value > 0 ? (isReduction ? "-" : "+") : string.Empty) + value + unit;
            }
        }

        // textModifierTexts and textModifierValues must be at least as long as
        // languageModifierTexts. Unless obscured, the item must also have that many modifiers.
        for (int i = 0; i < languageModifierTexts.Length; i++)
        {
            textModifierTexts[i].color = Colors.SufficientResources;
            textModifierValues[i].color = Colors.SufficientResources;

            if (obscureModifiers)
            {
                languageModifierTexts[i].SetIdentifier("modifier_obscuredText");
            }
            else
            {
                languageModifierTexts[i].SetIdentifier("modifier_" + bonusItem.Data.Modifiers[i].Name);
                // The first modifier is never locked. A modifier i beyond the available ones is
                // greyed out, and its lock note sits at index i - 1, showing the third unlock
                // stage for i == 2 and the second otherwise.
                if (i > 0 && i >= bonusItem.Data.AvailableModifiers.Length)
                {
                    languageModifierLockedTexts[i - 1].gameObject.SetActive(true);
                    languageModifierLockedTexts[i - 1].SetIdentifier("modifier_available_at_level");
                    textModifierTexts[i].color = new Color(.5f, .5f, .5f);
                    textModifierValues[i].color = new Color(.5f, .5f, .5f);
                    languageModifierLockedTexts[i - 1].Format(i == 2 ? BonusItemData.UNLOCK_STAGE_THIRD : BonusItemData.UNLOCK_STAGE_SECOND);
                }
            }
        }

        languageDescription.SetIdentifier("item_" + bonusItem.Data.Name + "_description");
        this.bonusItem = bonusItem;

        languageLevel.SetIdentifier("storage_ItemLevel");
        textLevel.text += " " + bonusItem.Data.Level;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OpenDeleteConfirmation()
    {
        DeleteConfirmationPanel.SetActive(true);
    }

    public void AbortDeletion()
    {
        DeleteConfirmationPanel.SetActive(false);
    }

    public void ConfirmDeletion()
    {
        // Data is removed before the containers are rebuilt, so the rebuilt screen no longer
        // contains it.
        SBonusItemDataContainer.Instance.Remove(bonusItem.Data);
        UIScreenItems.Instance.InitializeContainers();
        DeleteConfirmationPanel.SetActive(false);
        Close();
    }
}
