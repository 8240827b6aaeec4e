/*
 * City screen. Its ScrollRect scrolls the first child, and opening or closing also shows or hides
 * the parent object. Closing happens at once, without an animation, and OpenDungeon switches from
 * the city to the dungeon screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// SHARED - COMPONENT used on the city screen gameobject
// => LIST SCREEN
// => City items
public class UIScreenCity : UIScreen
{
    public void SwitchFightState()
    {
    }

    protected override void InitializeCustom()
    {
        ScrollRect scroll = GetComponent<ScrollRect>();
        if (scroll == null)
        {
            throw new Exception("Unable to find scroll! " + this);
        }

        // The first child must carry the RectTransform to scroll.
        scroll.content = transform.GetChild(0).GetComponent<RectTransform>();
        if (scroll.content == null)
        {
            throw new Exception("Unable to find scroll.content!" + this);
        }
    }

    protected override void Open()
    {
        base.Open();
        transform.parent.gameObject.SetActive(true);
    }

    public override void Close()
    {
        base.Close();
        transform.parent.gameObject.SetActive(false);
    }

    public override void TriggerClose()
    {
        Close();
    }

    public void OpenDungeon()
    {
        MenuController.Instance.SwitchScreen(Screens.City, Screens.Dungeon);
    }
}
