/*
 * Displays one bonus item's data as an icon with its sprite, level text, and an active or inactive
 * frame with a matching level color. Assigning Data subscribes to the data's change, delete and
 * merge events, so the icon redraws whenever its data does and hides itself when given null. A
 * click marks the icon selected and fires OnSelect, which also redraws it. The end of a drag
 * stretches the icon to fill its parent again. LinkToMerge pairs the icon with a copy of itself so
 * that each points at the other.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using CraftClicker.Bonus;


public class UIBonusItem : MonoBehaviour, IPointerClickHandler, ISubmitHandler
{

    public delegate void BonusDelegate(UIBonusItem trigger);
    /// <summary>
    /// Fired on click with this icon as argument. Initialize adds Refresh to it, so outside
    /// listeners run alongside a redraw.
    /// </summary>
    public BonusDelegate OnSelect;

    private bool initialized = false;

    private BonusItemData data = null;

    public bool Selected
    { get; private set; }

    public DragAndDrop DragAndDrop;

    public GameObject FrameActive;
    public GameObject FrameInactive;
    public Image Icon;
    public Text Level;

    public bool IsInMerge;
    public CanvasGroup CanvasGroup;

    /// <summary>
    /// Set on both sides by LinkToMerge and cleared on both sides by UnlinkFromMerge. A non-null
    /// value means this icon is linked.
    /// </summary>
    public UIBonusItem MergeLinkPartner;


    private static Color[] colors = { GameUtility.ParseColor(210, 74, 40), GameUtility.ParseColor(97, 230, 249), GameUtility.ParseColor(148, 187, 86), GameUtility.ParseColor(243, 220, 93) };
    private static Color[] Colors
    {
        get
        {
            if (colors == null)
            {
                colors = new Color[SItemSchemaContainer.Instance.Count];
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = GameUtility.ParseColor(255 / (i + 1), 0, 0, 256);
                }
            }
            return colors;
        }
    }

    private Color InactiveLevelTextColor = new Color(0.773f, 0.98f, 0.118f);
    private Color ActiveLevelTextColor = new Color(1f, 1f, 1f);

    /// <summary>
    /// Events are unsubscribed from the old data before the new data subscribes, so a reused icon
    /// never refreshes for data it no longer shows. Assigning null clears the reference, and
    /// Refresh(null) then hides the icon.
    /// </summary>
    public BonusItemData Data
    {
        get { return data; }
        set
        {
            if (data != value)
            {
                if (data != null)
                {
                    data.OnMerge -= Refresh;
                    data.OnDelete -= Refresh;
                    data.OnChanged -= Refresh;
                }

                data = value;
                if (value != null)
                {
                    data.OnChanged += Refresh;
                    data.OnDelete += Refresh;
                    data.OnMerge += Refresh;
                }
                Refresh(data);
            }
        }
    }

    public bool IsLinkedToMerge
    {
        get { return MergeLinkPartner != null; }
    }

    public bool Dragable
    {
        get { return GetComponent<DragAndDrop>().CanBeDragged; }
        set { GetComponent<DragAndDrop>().CanBeDragged = value; }
    }

    private void OnEnable()
    {
        Initialize();
    }

    public void Setup(BonusItemData data)
    {
        Initialize();
        Refresh(data);
    }

    /// <summary>
    /// The flag makes repeated calls from OnEnable, Setup and Refresh add each handler only once.
    /// </summary>
    private void Initialize()
    {
        if (!initialized)
        {
            GetComponent<DragAndDrop>().OnEnd += FitInParent;
            OnSelect += Refresh;

            initialized = true;
        }
    }

    private void Refresh(UIBonusItem item)
    {
        Refresh(item.Data);
    }

    private void Refresh(BonusItemData item)
    {
        gameObject.SetActive(item != null);
        if (item == null)
        {
            return;
        }

        Initialize();

        // When item differs from the current data, this assignment subscribes and calls Refresh
        // again. In that nested call the assignment changes nothing, so the recursion stops after
        // one level and the display is written twice.
        Data = item;

        Icon.color = Color.white;
        Icon.sprite = item.Icon;
        Level.text = item.Level.ToString();
        // Writes the data's own IsActive back unchanged while updating the frames and the text
        // color.
        SetItemActivity(data.IsActive);
    }

    public bool Matches(UIBonusItem item)
    {
        return item != null ? item.Data.Matches(Data) : false;
    }

    public void FitInParent(Transform trigger)
    {
        RectTransform transform = (RectTransform)trigger;
        transform.anchorMin = Vector2.zero;
        transform.anchorMax = Vector2.one;
        transform.offsetMin = Vector2.zero;
        transform.offsetMax = Vector2.zero;
    }

    public Color GetColor(bool useTrue = false)
    {
        // The palette index is the whole part of log2 of the data's Type, wrapped by the palette
        // size: Type 8 gives 3, and Type 16 gives 4 % 4 = 0. A selected icon, unless useTrue is
        // set, blends 70% from black toward the palette color. Any other icon blends 90% from
        // white.
        return Color.Lerp(Selected && !useTrue ? Color.black : Color.white, Colors[(int)Mathf.Log(Data.Type, 2) % Colors.Length], Selected && !useTrue ? 0.7f : 0.9f);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Select();
    }

    public void OnSubmit(BaseEventData eventData)
    {

    }

    private void Select()
    {
        Selected = true;
        if (OnSelect != null)
        {
            OnSelect(this);   
        }
    }

    public void SetItemActivity(bool isItemActive)
    {
        data.IsActive = isItemActive;
        FrameActive.SetActive(isItemActive);
        FrameInactive.SetActive(!isItemActive);
        Level.color = isItemActive ? ActiveLevelTextColor : InactiveLevelTextColor;
    }

    public void LinkToMerge(UIBonusItem mergeCopy)
    {
        MergeLinkPartner = mergeCopy;
        mergeCopy.MergeLinkPartner = this;
        CanvasGroup.alpha = .5f;
    }

    /// <summary>
    /// Requires an existing partner. Both links are cleared, but full opacity is restored only on
    /// this icon, because LinkToMerge dimmed only this one.
    /// </summary>
    public void UnlinkFromMerge()
    {
        MergeLinkPartner.MergeLinkPartner = null;
        MergeLinkPartner = null;
        CanvasGroup.alpha = 1f;
    }
}
