/*
 * Notification that announces a received bonus item. Show fills in the icon, level, localized item
 * name and the first modifier's bonus, then fires the Open trigger. The first Click after Show
 * fires Expand and the next one calls Close. Close only fires the Close trigger, so hiding the
 * object needs a separate Deactivate call.
 */
using UnityEngine;
using UnityEngine.UI;
using CraftClicker.Bonus;

public class UINotificationReceiveItem : MonoBehaviour {

    public static UINotificationReceiveItem Instance;

    public Image Icon;
    public Text Level;
    public GameObject BackgroundShine;
    public Animator Animator;
    public Language ItemName;
    public Text ModifierValue;
    public Language ModifierText;
    private bool expanded = false;

    public void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show(BonusItemData bonusItem)
    {

        gameObject.SetActive(true);
        Icon.sprite = bonusItem.Icon;
        Level.text = bonusItem.Level.ToString();

        ItemName.SetIdentifier("item_" + bonusItem.Name);
        
        // Only the first modifier is shown, so an item with no modifiers throws here.
        ModifierText.SetIdentifier("modifier_" + bonusItem.AvailableModifiers[0].Name);
        int value = (int)bonusItem.AvailableModifiers[0].GetBonus(bonusItem.Level);
        bool isRedution = bonusItem.AvailableModifiers[0].IsReduction;
        string unit = bonusItem.AvailableModifiers[0].Unit;

        // The bonus is cut to an int and signed only when positive: 5 with IsReduction gives "-5"
        // plus the unit, while 0 gives "0" with no sign.
        this.ModifierValue.text = (value > 0 ? (isRedution ? "-" : "+") : string.Empty) + value  + unit;

        // Reset so each new Show needs one Click to expand before a Click closes.
        expanded = false;

        Animator.SetTrigger("Open");
    }

    public void Close()
    {
        Animator.SetTrigger("Close");
    }

    public void Click()
    {
        if (!expanded)
        {
            expanded = true;
            Animator.SetTrigger("Expand");
        }
        else
        {
            Close();
        }
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // Spins the shine about the z axis at 64 degrees per second, independent of frame rate.
        BackgroundShine.transform.Rotate(Vector3.back * Time.deltaTime * 64);
    }
}
