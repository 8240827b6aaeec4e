/*
 * Hides this item and hands it back to its UIScreenClicker parent; with no parent, it does
 * nothing.
 */
using UnityEngine;

public class ClickItem : MonoBehaviour
{
    public UIScreenClicker Parent;

    public void DeleteMe()
    {
        if (Parent == null)
        {
            return;
        }
        gameObject.SetActive(false);
        Parent.DestroyClickItem(this);
    }
}
