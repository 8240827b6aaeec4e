/*
 * Shows a dungeon of 16 horizontally scrolling pages and snaps the view to whole pages. When a
 * drag ends, a "scroll" phase lets inertia run until 0.67 s pass or horizontal speed falls to 50
 * or less. A "clinch" phase then eases the content onto the current page over 0.33 s. Each
 * scroller change recomputes Page, hides pages more than two away, and refreshes the HUD arrows
 * and counter. InitializeCustom must find the HUD, content panel and scroller, and throws if any
 * is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIScreenDungeon : UIScreen
{
    /// <summary>
    /// Page count. The literal 15 used below is the last page index, sites - 1.
    /// </summary>
    private const int sites = 16;
    private const float scrollTimeMax = 0.67f;
    private const float clinchTimeMax = 0.33f;
    // Interface.
    public UIDungeonHUD HUD { get; private set; }

    // Variables.
    public int Page { get; private set; }

    private ScrollRectCustomized scroller;

    private RectTransform contentPanel;

    private List<UIDungeonPage> pages = new List<UIDungeonPage>();

    /// <summary>
    /// Total content width divided by 16. This matches each page only when all pages are equally
    /// wide.
    /// </summary>
    private float pageWidth;

    private bool scroll;

    private float scrollTime;

    private bool clinch;

    private float clinchTime;

    private Vector2 clinchDestination;

    public override void TriggerOpen()
    {
        base.TriggerOpen();

        if (this.HUD != null)
        {
            this.HUD.Open();
        }
    }

    public override void TriggerClose()
    {
        base.TriggerClose();

        Close();
        HUD.Close();
    }

    protected override void Open()
    {
        base.Open();

        // The parent is reactivated because Close deactivates it.
        this.transform.parent.gameObject.SetActive(true);

        Initialize();
        Refresh();

        if (HUD)
        {
            HUD.Parent = this;
        }

        SnapToPage(0);
        RefreshNavigation();
    }

    public override void Close()
    {
        base.Close();

        this.transform.parent.gameObject.SetActive(false);
        // Closing always returns to the City screen.
        MenuController.Instance.OpenScreen(Screens.City);
    }

    // Inherited methods.
    private void Update()
    {
        if (IsInitialized)
        {
            if (this.scroll)
            {
                this.scrollTime += Time.deltaTime;
                if (this.scrollTime >= scrollTimeMax || Mathf.Abs(this.scroller.velocity.x) <= 50f)
                {
                    this.scroll = false;
                    this.scroller.StopMovement();
                    this.InitializeClinch(Page);
                }
            }
            else if (this.clinch)
            {
                this.clinchTime += Time.deltaTime;
                // Eases from the current position toward the target with t = clinchTime / 0.33, so
                // the view converges frame by frame. The phase ends once t reaches 1.
                this.contentPanel.anchoredPosition = GameUtility.Ease(this.contentPanel.anchoredPosition, this.clinchDestination, this.clinchTime / clinchTimeMax);

                if (this.clinchTime >= clinchTimeMax)
                {
                    this.clinch = false;
                }
            }
        }
    }

    protected override void InitializeCustom()
    {
        this.HUD = GetComponentInChildren<UIDungeonHUD>(true);
        if (this.HUD == null)
        {
            throw new Exception("Unable to find HUD! " + this);
        }

        // The content panel is the first child of the screen's first child, and that first child
        // also holds the scroller.
        contentPanel = (RectTransform)this.transform.GetChild(0).GetChild(0);
        if (this.contentPanel == null)
        {
            throw new Exception("Unable to find contentPanel! " + this);
        }

        scroller = this.transform.GetChild(0).GetComponent<ScrollRectCustomized>();
        if (this.scroller == null)
        {
            throw new Exception("Unable to find scroller! " + this);
        }

        this.scroller.content = contentPanel;

        // Fills the pages list, which must happen before the pages are initialized below.
        RecalculateContent();

        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].Initialize(this);
            pages[i].Refresh(i);
        }

        this.scroller.onValueChanged.AddListener(CheckScroll);
        this.scroller.onDragBegin.AddListener(ScrollBegin);
        this.scroller.onDragEnd.AddListener(ScrollEnd);
    }

    private void Refresh()
    {
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].Refresh(i);
        }
    }

    // Exclusive methods.
    private void RecalculateContent()
    {
        pages.Clear();

        RectTransform page;
        Vector2 contentSize = Vector2.zero;

        for (int i = 0; i < contentPanel.childCount; i++)
        {
            page = (RectTransform)contentPanel.GetChild(i);
            pages.Add(page.GetComponent<UIDungeonPage>());
            contentSize.x += page.rect.width;
        }

        this.contentPanel.sizeDelta = contentSize;
        this.contentPanel.anchoredPosition = Vector2.zero;

        this.pageWidth = contentSize.x / sites;

        // Pages are laid out left to right with the row centred on 0. For example, three 100-wide
        // pages span -150 to 150, with centres at -100, 0 and 100.
        Vector2 position = Vector2.zero;
        position.x -= contentSize.x / 2;

        for (int i = 0; i < contentPanel.childCount; i++)
        {
            page = (RectTransform)contentPanel.GetChild(i);
            position.x += page.rect.width / 2;
            page.anchoredPosition = position;
            position.x += page.rect.width / 2;
        }

    }

    private void CheckScroll(Vector2 normalizedPosition)
    {
        Page = GetPageIndex(normalizedPosition);
        int left = Mathf.Max(0, Page - 2);
        // Pages from Page-2 to Page+2 stay active; for example, Page 7 keeps 5 to 9 visible. The
        // loop indexes all 16 pages.
        int right = Mathf.Min(sites, Page + 2);

        for (int i = 0; i < sites; i++)
        {
            this.pages[i].gameObject.SetActive(!((i < left || i > right) == true));
        }

        RefreshNavigation();
    }

    private void ScrollBegin(Vector2 normalizedPosition)
    {
        // A new drag cancels both snapping phases so the drag takes over.
        this.scroll = false;
        this.scrollTime = 0;
        this.clinch = false;
        this.clinchTime = 0;
    }

    private void ScrollEnd(Vector2 normalizedPosition)
    {
        // Starts the inertia phase instead of snapping at once.
        this.scrollTime = 0;
        this.scroll = true;
    }

    private void InitializeClinch(Vector2 normalizedPosition)
    {
        this.clinchTime = 0f;
        this.clinch = true;

        int p = GetPageIndex(normalizedPosition);
        this.clinchDestination = new Vector2(-contentPanel.rect.width / 2 + pageWidth / 2 + pageWidth * (sites - (p + 1)), 0f);
    }


    private void InitializeClinch(int pageIndex)
    {
        this.clinchTime = 0f;
        this.clinch = true;
        // The target x centres page pageIndex. With 16 pages of width 100, page 0 gives -800 + 50
        // + 1500 = 750, and page 15 gives -750.
        this.clinchDestination = new Vector2(-contentPanel.rect.width / 2 + pageWidth / 2 + pageWidth * (sites - (pageIndex + 1)), 0f);
    }

    public void Left()
    {
        // Only starts the ease. Page changes later, when the moving content makes the scroller
        // call CheckScroll.
        InitializeClinch(Mathf.Max(0, Page - 1));
        RefreshNavigation();
    }

    public void Right()
    {
        InitializeClinch(Mathf.Min(15, Page + 1));
        RefreshNavigation();
    }

    private void RefreshNavigation()
    {
        this.HUD.Left.interactable = Page > 0;
        this.HUD.Right.interactable = Page < 15;

        this.HUD.PageIndex.text = string.Format("{0} / {1}", Page + 1, sites);

    }

    private int GetPageIndex(Vector2 normalizedPosition)
    {
        // Maps the normalized x onto page steps. With width 1600 and pages of 100, x 0.5 gives 750
        // / 100 = 7.5; Mathf.Round makes that 8, clamped to 0..15.
        float scrollOffset = normalizedPosition.x * (contentPanel.rect.width - pageWidth);
        return Mathf.Clamp((int)Mathf.Round(scrollOffset / pageWidth), 0, 15);
    }

    private void SnapToPage(int pageIndex)
    {
        Page = Mathf.Clamp(pageIndex, 0, 15);
        // Jumps without easing, then calls CheckScroll so visibility and the HUD match the new
        // position.
        this.contentPanel.anchoredPosition = new Vector2(-contentPanel.rect.width / 2 + pageWidth / 2 + pageWidth * (sites - (Page + 1)), 0f);
        CheckScroll(this.scroller.normalizedPosition);
    }
}
