using UnityEngine;

/// <summary>
/// Relays open and close requests to a menu Behaviour; does nothing when none is set.
/// </summary>
public class TriggerItem : MonoBehaviour
{
    public Behaviour ToTrigger { get; set; }   // This item triggers the opening or closing of menus

    public bool IsFirst { get; set; }          // Indication for scrolling menus that this item is the first item in a menu list or collection of menu items
    public bool IsLast { get; set; }           // Indication for scrolling menus that this item is the last item in a menu list or collection of menu items

    public void TriggerOpen()
    {
        if (ToTrigger != null)
        {
            // Enabled before playing, since a disabled Animator would not run "MoveIn".
            ToTrigger.enabled = true;
            if (ToTrigger is Animator)
            {
                ((Animator)ToTrigger).Play("MoveIn");
            }
        }
    }

    // Used by the triggers when moving the menu from right to left
    public void TriggerClose()
    {
        // Closing only plays "MoveOut" and leaves the Behaviour enabled.
        if (ToTrigger != null)
        {
            if (ToTrigger is Animator)
            {
                ((Animator)ToTrigger).Play("MoveOut");
            }
        }
    }
}
