/*
 * Dungeon screen header with close and page buttons and a page index label, all found by fixed
 * child positions. Setting Parent moves the button listeners from the previous screen to the new
 * one, which must be a UIScreenDungeon for the page buttons to work. Open activates the header and
 * plays the enable animation. Close only plays the disable animation and leaves the object active
 * until Deactivate is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIDungeonHUD : MonoBehaviour
{
    UIScreen parent;

    public Button Left
    {
        get;
        private set;
    }

    public Button Right
    {
        get;
        private set;
    }

    public UIScreen Parent
    {
        get { return parent; }
        set
        {
            UIScreen previousParent = parent;
            parent = value;

            Button closingButton = transform.GetChild(2).GetComponentInChildren<Button>(true);
            if (closingButton != null)
            {
                if (previousParent != null)
                {
                    // Old listeners are removed so that a reassigned parent does not leave the
                    // previous screen's handlers firing.
                    closingButton.onClick.RemoveListener(previousParent.TriggerClose);
                }
                closingButton.onClick.AddListener(parent.TriggerClose);
            }

            // Child 0 holds the page index text at position 1 and the left and right buttons at
            // positions 2 and 3.
            Button buttonPage = transform.GetChild(0).GetChild(2).GetComponent<Button>();
            if (buttonPage != null)
            {
                Left = buttonPage;
                if (previousParent != null)
                {
                    buttonPage.onClick.RemoveListener(((UIScreenDungeon)previousParent).Left);
                }
                buttonPage.onClick.AddListener(((UIScreenDungeon)parent).Left);
            }

            buttonPage = transform.GetChild(0).GetChild(3).GetComponent<Button>();
            if (buttonPage != null)
            {
                Right = buttonPage;
                if (previousParent != null)
                {
                    buttonPage.onClick.RemoveListener(((UIScreenDungeon)previousParent).Right);
                }
                buttonPage.onClick.AddListener(((UIScreenDungeon)parent).Right);
            }
        }
    }

    public Text PageIndex
    {
        get { return transform.GetChild(0).GetChild(1).GetComponent<Text>(); }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("Enable");
    }

    public void Close()
    {
        GetComponent<Animator>().Play("Disable");
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

}
