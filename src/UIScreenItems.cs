/*
 * Runs the bonus item inventory screen. It fills three slot containers from
 * SBonusItemDataContainer: the active row, the storage grid, and a merge list holding active items
 * followed by stacked ones. Items can then be dragged between slots and into two merge slots. Each
 * spawned item's DragAndDrop start event calls ParentToDragLayer and its end event calls
 * CheckMergeArea, which builds a preview item in MergeResult when both merge inputs share name and
 * level. PerformMerge turns that preview into stored data and rebuilds every container through
 * Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CraftClicker.Bonus;

public class UIScreenItems : UIScreen {

	/// <summary>
	/// How a merge picks modifiers: from the left input, the right input, or at random; the value
	/// is passed into the merged BonusItemData constructor.
	/// </summary>
	public enum ModifierChoosingMethod { Left, Right, Random }

	#region instance

	/// <summary>
	/// Assigned each time Initialize runs, so it is null until Initialize has run once.
	/// </summary>
	public static UIScreenItems Instance = null;

	#endregion

	#region data

	#endregion

	#region dependencies

    [Header("Instance")]
	public RectTransform SlotPrefab;
	public RectTransform ItemPrefab;
	[Space(5)]

    public GameObject		PanelActiveItems;

    [Space(5)]

    public GameObject       PanelMerge;
    public Button           UpgradeStackButton;
    public RectTransform	ActiveItemsScroller;
    public RectTransform	ActiveItemsContent;
    public RectTransform	StorageScroller;
    public RectTransform	StorageContent;
	public RectTransform	MergeItemsScroller;
	public RectTransform	MergeItemsContent;
    public RectTransform	DragArea;

    public UIBonusItemTooltip BonusItemTooltip;

	public UIBonusItemSlot	MergeLeft;
	public UIBonusItemSlot	MergeRight;
	public UIBonusItemSlot	MergeResult;
	public Button			MergeButton;
	public Image			MergeButtonImage;
	public Sprite			MergeButtonActive;
	public Sprite			MergeButtonInactive;

	[Header("Modifier choosing")]

	private ModifierChoosingMethod modifierChoosingMethod;
	public UILockModifiersButton LockButtonLeft;
	public UILockModifiersButton LockButtonRight;

	[Header("Merge Fail")]

	public GameObject PanelMergeFail;
	public Animator AnimatorMergeFail;

	#endregion

	#region private vars

	/// <summary>
	/// Every slot set up by InitializeItems plus the three merge slots; RefreshSlots walks it to
	/// clear droppable marks, and Initialize destroys and empties it before rebuilding.
	/// </summary>
	private List<UIBonusItemSlot> slots = new List<UIBonusItemSlot>();
    /// <summary>
    /// Read by Update; RecalculateDimensions both sets it and clears it within the same call.
    /// </summary>
    private bool snapToPosition = false;

    #endregion

    #region unity

    private void Update() {
        if (snapToPosition) { RecalculateDimensions(true); }
    }
    #endregion

    #region public

    protected override void InitializeCustom() {}

    #endregion

    #region controller

    /// <summary>
    /// Rebuilds the whole screen. It destroys every tracked slot except the three merge slots,
    /// which are reused through their fields, so DestroyImmediate lowers the containers' child
    /// counts and InitializeItems refills them from SlotPrefab. The merge area is set up after the
    /// containers, so its slots come last in the slots list.
    /// </summary>
    void Initialize(bool snapPositions)
	{
		Instance = this;

        foreach (UIBonusItemSlot slot in this.slots)
        {
            if (slot == MergeLeft || slot == MergeResult || slot == MergeRight) { }
            else if (slot != null) { DestroyImmediate(slot.gameObject); }
        }

        this.slots.Clear();

        this.InitializeContainers();
		this.InitializeMergeArea();

        this.RecalculateDimensions(snapPositions);

        // Runs after the frame ends so the active row's rect width reflects the new slots.
        StartCoroutine(this.CheckActiveItemsScroller());
    }

	/// <summary>
	/// The active row gets MaximumActive slots, all marked active; the storage grid gets
	/// MaximumStack slots, none marked active. For MaximumActive 3 and MaximumStack 6 the merge
	/// list gets 9 slots, the first 3 of them marked active.
	/// </summary>
	public void InitializeContainers()
    {
		this.InitializeItems(SBonusItemDataContainer.Instance.ActiveItems, this.ActiveItemsContent, SBonusItemDataContainer.Instance.MaximumActive, SBonusItemDataContainer.Instance.MaximumActive);
		this.InitializeItems(SBonusItemDataContainer.Instance.StackedItems, this.StorageContent, SBonusItemDataContainer.Instance.MaximumStack, 0);

		List<BonusItemData> mergeBonusItems = new List<BonusItemData>();

		foreach(BonusItemData activeBonus in SBonusItemDataContainer.Instance.ActiveItems)
		{
			mergeBonusItems.Add(activeBonus);
		}

		foreach(BonusItemData stackedBonus in SBonusItemDataContainer.Instance.StackedItems)
		{
			mergeBonusItems.Add(stackedBonus);
		}

		this.InitializeItems(mergeBonusItems, this.MergeItemsContent, SBonusItemDataContainer.Instance.MaximumActive + SBonusItemDataContainer.Instance.MaximumStack, SBonusItemDataContainer.Instance.MaximumActive);
	}

	/// <summary>
	/// Empties all three merge slots and greys out the merge button, so a panel switch never
	/// carries a pending merge across.
	/// </summary>
	private void ClearMergeSlots()
	{
		this.MergeLeft.ItemInSlot = null;
		this.MergeRight.ItemInSlot = null;
		this.MergeResult.ItemInSlot = null;

		this.UpdateMergeButton();
	}

    /// <summary>
    /// Makes the container hold exactly maximum children, then binds child i to items[i] or leaves
    /// it empty, sets Default mode and marks the first numberActiveSlots as active. Items beyond
    /// maximum get no slot; children without a UIBonusItemSlot are skipped and not tracked.
    /// </summary>
    private void InitializeItems(List<BonusItemData> items, RectTransform container, int maximum, int numberActiveSlots)
    {
        if (container.childCount != maximum)
        {
            if (container.childCount > maximum)
            {
                // DestroyImmediate removes each child at once, so the surplus is destroyed from the
                // last child down.
                for (int i = container.childCount - 1; i >= maximum; i--)
                {
                    DestroyImmediate(container.GetChild(i).gameObject);
                }
            }
            else
            {
                // Names continue from the existing child count: with 4 children and maximum 6 this
                // adds panel_Slot_4 and panel_Slot_5.
                for (int i = container.childCount; i < maximum; i++)
                {
                    RectTransform slotTransform = Instantiate(this.SlotPrefab);
                    slotTransform.SetParent(container);
                    slotTransform.SetAsLastSibling();
                    // SetParent keeps the world transform by default, so the scale is reset to 1
                    // relative to the container.
                    slotTransform.localScale = Vector3.one;
                    slotTransform.name = "panel_Slot_" + i;
                }
            }
        }

        for (int i = 0; i < maximum; i++)
        {
            UIBonusItemSlot slot = container.GetChild(i).GetComponent<UIBonusItemSlot>();
            if (slot != null)
            {
                if (i < items.Count) { this.CreateItemInSlot(slot, items[i]); }
                else { slot.ItemInSlot = null; }

                slot.Mode = UIBonusItemSlot.Modes.Default;

                slot.SetSlotActive(i < numberActiveSlots);

                this.slots.Add(slot);
            }
        }
    }

    /// <summary>
    /// Spawns a draggable item from ItemPrefab into the slot, clearing the slot through its
    /// ItemInSlot setter first. It hooks the drag events: drag start moves the item onto the drag
    /// layer, and drag end re-evaluates the merge area.
    /// </summary>
    public UIBonusItem CreateItemInSlot(UIBonusItemSlot bonusItemSlot, BonusItemData bonusItemData)
    {
        RectTransform itemTransform = GameObject.Instantiate(this.ItemPrefab);
        bonusItemSlot.ItemInSlot = null;
        bonusItemSlot.ItemInSlot = itemTransform.GetComponent<UIBonusItem>();
        bonusItemSlot.ItemInSlot.Data = bonusItemData;
		bonusItemSlot.ItemInSlot.Dragable = true;

        itemTransform.name = "panel_BonusItem_" + bonusItemSlot.ItemInSlot.Data.ID;

		itemTransform.GetComponent<DragAndDrop>().OnStart += this.ParentToDragLayer;
		itemTransform.GetComponent<DragAndDrop>().OnEnd += CheckMergeArea;

        return bonusItemSlot.ItemInSlot;
    }

	/// <summary>
	/// The tooltip's second argument is true only for the merge preview while modifiers are chosen
	/// at random; every other item, including the preview once a side is locked, gets false.
	/// </summary>
	public void SpawnItemTooltip(UIBonusItem bonusItem)
	{
		if(MergeResult.ItemInSlot != null && modifierChoosingMethod == ModifierChoosingMethod.Random && bonusItem == MergeResult.ItemInSlot)
		{
			BonusItemTooltip.Setup(bonusItem, true);
		}
		else
		{
			BonusItemTooltip.Setup(bonusItem, false);
		}
	}

    /// <summary>
    /// Detaches data from any item left in the three merge slots, puts them in Merge or MergeResult
    /// mode, appends them to slots, empties them and shows the inactive button sprite.
    /// </summary>
    private void InitializeMergeArea()
	{
        if (this.MergeLeft.ItemInSlot != null){ this.MergeLeft.ItemInSlot.Data = null; }

        this.MergeLeft.Mode = UIBonusItemSlot.Modes.Merge;
		this.slots.Add(this.MergeLeft);
        this.MergeLeft.ItemInSlot = null;

		if (this.MergeRight.ItemInSlot != null) { this.MergeRight.ItemInSlot.Data = null; }

        this.MergeRight.Mode = UIBonusItemSlot.Modes.Merge;
		this.slots.Add(this.MergeRight);
        this.MergeRight.ItemInSlot = null;

		if (this.MergeResult.ItemInSlot != null) { this.MergeResult.ItemInSlot.Data = null; }

        this.MergeResult.Mode = UIBonusItemSlot.Modes.MergeResult;
		this.slots.Add(this.MergeResult);
        this.MergeResult.ItemInSlot = null;

        this.MergeButton.GetComponent<Image>().sprite = this.MergeButtonInactive;
    }

    #endregion

    #region CheckMergeArea

    /// <summary>
    /// Decides whether a dragged item may be dropped on desiredParent. A drop onto a non-merge slot
    /// is refused only when the item came from a merge slot, the target is occupied and both merge
    /// slots are full, and the target's occupant does not match the other merge item. For example,
    /// dragging out of MergeLeft onto a slot holding X requires X to match MergeRight. A drop onto
    /// a merge slot must match the opposite merge slot's item if there is one.
    /// </summary>
    public bool CheckItemMove(DragAndDrop dragAndDrop, Transform desiredParent)
    {
        BonusItemData item = dragAndDrop.GetComponent<UIBonusItem>().Data;

        if(desiredParent != this.MergeLeft.transform && desiredParent != this.MergeRight.transform) //Other slot
        {
            if(dragAndDrop.StartParent != this.MergeLeft.transform && dragAndDrop.StartParent != this.MergeRight.transform) //Start location was not in merge area
            {
                return true;
            }
            else //Start location was in merge area
            {
                UIBonusItem bonusItem = desiredParent.GetComponent<UIBonusItemSlot>().ItemInSlot;
                if (bonusItem == null)
                {
                    return true;
                }
                else
                {
                    if (this.MergeLeft.ItemInSlot != null && this.MergeRight.ItemInSlot != null)
                    {
                        return this.CheckMergeCompatibility(bonusItem.Data, dragAndDrop.StartParent == this.MergeLeft.transform ? MergeRight.ItemInSlot.Data : MergeLeft.ItemInSlot.Data);
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        else //One of the merge slots
        {
            if(desiredParent == this.MergeLeft.transform)
            {
                if (this.MergeRight.ItemInSlot != null)
                {
                    return this.CheckMergeCompatibility(item, this.MergeRight.ItemInSlot.Data);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (this.MergeLeft.ItemInSlot != null)
                {
                    return this.CheckMergeCompatibility(item, this.MergeLeft.ItemInSlot.Data);
                }
                else
                {
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Two items can merge only when both Name and Level are equal; no other field is compared.
    /// </summary>
    private bool CheckMergeCompatibility(BonusItemData itemA, BonusItemData itemB)
    {
        return itemA.Name == itemB.Name && itemA.Level == itemB.Level;
    }

	/// <summary>
	/// Called on each drag end and after a side is chosen: it drops the old preview, clears all
	/// droppable marks, then either builds a fresh preview or marks the empty merge slot for the
	/// item on t. The preview data comes from both inputs, the player's rank preference and rank
	/// increase chance for MonsterTypes.Fire, and the current choosing method.
	/// </summary>
	public void CheckMergeArea(Transform t)
	{
		MergeResult.ItemInSlot = null;
		RefreshSlots();
        if(this.MergeLeft.ItemInSlot != null && this.MergeRight.ItemInSlot != null && this.CheckMergeCompatibility(this.MergeLeft.ItemInSlot.Data, this.MergeRight.ItemInSlot.Data))
		{
			Debug.Log(modifierChoosingMethod);
			BonusItemData bonusItemData = new BonusItemData(this.MergeLeft.ItemInSlot.Data, this.MergeRight.ItemInSlot.Data, (float)ValueMediators.Player.GetItemModifierRankPreference(MonsterTypes.Fire), (int)ValueMediators.Player.GetItemModifierRankIncreaseChance(MonsterTypes.Fire), modifierChoosingMethod);

            RectTransform resultTransform = Instantiate(ItemPrefab);

			MergeResult.ItemInSlot = resultTransform.GetComponent<UIBonusItem>();
            MergeResult.ItemInSlot.Data = bonusItemData;
			MergeResult.ItemInSlot.Dragable = false;
            resultTransform.name = "panel_BonusItem_MergeResult";
        }
		else
		{
			RefreshPossibleMergeSlots(t);
		}

		UpdateMergeButton();
		// No snap here, so the storage list keeps its scroll position after a drag.
		RecalculateDimensions(false);
	}

	/// <summary>
	/// The merge button is enabled and shown at full colour only while a preview exists; otherwise
	/// it is disabled and tinted to half grey.
	/// </summary>
	private void UpdateMergeButton()
	{
		if (this.MergeResult.ItemInSlot != null)
		{
			this.MergeButton.interactable = true;
			this.MergeButtonImage.color = new Color(1f, 1f, 1f);
		}
		else
		{
			this.MergeButton.interactable = false;
			this.MergeButtonImage.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	/// <summary>
	/// Acts only when exactly one merge slot is filled: the empty one gets RefreshDroppable with
	/// the negation of whether the filled slot's item Matches the item on t. With both or neither
	/// filled nothing changes.
	/// </summary>
	private void RefreshPossibleMergeSlots(Transform t)
	{
		if(this.MergeLeft.ItemInSlot != null && this.MergeRight.ItemInSlot == null)
		{
			this.MergeRight.RefreshDroppable(!MergeLeft.ItemInSlot.Matches(t.GetComponent<UIBonusItem>()));
		}
		else if (this.MergeLeft.ItemInSlot == null && this.MergeRight.ItemInSlot != null)
		{
			this.MergeLeft.RefreshDroppable(!MergeRight.ItemInSlot.Matches(t.GetComponent<UIBonusItem>()));
		}
	}

	/// <summary>
	/// Drag-start helper: if the dragged item is one of the two merge inputs, the preview no longer
	/// reflects both inputs, so it is discarded.
	/// </summary>
	private void RefreshMergeArea(Transform t) //When an item is removed from the merge area!
	{
		UIBonusItem item = t.GetComponent<UIBonusItem>();

		if (MergeResult.ItemInSlot != null && (item == MergeLeft.ItemInSlot || item == MergeRight.ItemInSlot))
		{
			MergeResult.ItemInSlot = null;
		}
	}

	/// <summary>
	/// Commits the previewed merge. It calls Merge on the left data with the right data, removes
	/// both inputs from the container, then saves and adds the preview data. The result goes into
	/// the active list if there is room and into the stacked list otherwise. Finally it rebuilds
	/// the screen without scrolling and plays the merge sound; without a preview it only logs.
	/// </summary>
	public void PerformMerge()
	{
		if(MergeResult.ItemInSlot != null)
		{
			BonusItemData itemA = this.MergeLeft.ItemInSlot.Data;
            BonusItemData itemB = this.MergeRight.ItemInSlot.Data;

			itemA.Merge(itemB);

			SBonusItemDataContainer.Instance.Remove(itemA);
			SBonusItemDataContainer.Instance.Remove(itemB);

			MergeLeft.ItemInSlot = null;
			MergeRight.ItemInSlot = null;

			// MergeResult is still filled here even though the inputs were just cleared; it is
			// emptied only afterwards, before Initialize rebuilds.
			BonusItemData result = MergeResult.ItemInSlot.Data;
			result.Save();
            SBonusItemDataContainer.Instance.Add(result);
			if(!SBonusItemDataContainer.Instance.IsActiveFull)
			{
				SBonusItemDataContainer.Instance.AddToActive(result);
			}
			else
			{
                SBonusItemDataContainer.Instance.AddToStacked(result);
			}

            MergeResult.ItemInSlot = null;
			
			this.Initialize(false);

			AudioController.Instance.PlayAudioClip("inventoryMerge");
		}
		else
		{
			Debug.Log("Merge Failed!");
		}

        UpdateMergeButton();
	}

	/// <summary>
	/// Resets every tracked slot's droppable mark to false.
	/// </summary>
	private void RefreshSlots()
	{
		foreach (UIBonusItemSlot slot in slots)
		{
			slot.RefreshDroppable(false);
		}
	}

	/// <summary>
	/// Shows the fail panel and its animation, then re-evaluates the merge area with MergeLeft's
	/// transform passed as the moved item.
	/// </summary>
	public void ShowMergeFail()
	{
		PanelMergeFail.SetActive(true);
		AnimatorMergeFail.SetTrigger("Show");

		CheckMergeArea(MergeLeft.transform);
	}

	#endregion

	#region screen actions

	protected override void Open() 
	{
		base.Open();

        this.Initialize(true);
    }

	public override void Close() 
	{
		base.Close();
	}

    public void PerformClose()
    {
        this.Close();
    }

    /// <summary>
    /// Rebuilds the containers after the panel swap and re-checks at frame end whether the active
    /// row needs to scroll.
    /// </summary>
    public void SwitchToActiveItems()
    {
        this.ClearMergeSlots();

        this.PanelMerge.SetActive(false);
        this.PanelActiveItems.SetActive(true);

        StartCoroutine(this.CheckActiveItemsScroller());

        this.InitializeContainers();
    }

    public void SwitchToMerge()
	{
		this.ClearMergeSlots();

		this.PanelActiveItems.SetActive(false);
		this.PanelMerge.SetActive(true);

		this.InitializeContainers();

		// Each visit to the merge panel starts with random modifier choice.
		modifierChoosingMethod = ModifierChoosingMethod.Random;
	}

	/// <summary>
	/// Locks the merge to one input's modifiers, calls SetLockState(false, true) on the opposite
	/// lock button, and rebuilds the preview through CheckMergeArea. The chosen merge slot must
	/// hold an item, since its transform is read.
	/// </summary>
	public void SetModifierChoosing(bool isLeft)
	{
		modifierChoosingMethod = isLeft ? ModifierChoosingMethod.Left : ModifierChoosingMethod.Right;

		if(isLeft)
		{
			LockButtonRight.SetLockState(false, true);
		}
		else
		{
			LockButtonLeft.SetLockState(false, true);
		}

		CheckMergeArea((isLeft ? MergeLeft.ItemInSlot.transform : MergeRight.ItemInSlot.transform));
	}

	public void ResetModifierChoosing()
	{
		modifierChoosingMethod = ModifierChoosingMethod.Random;
	}

	public override void TriggerOpen()
	{
		base.TriggerOpen();

		Statusbar.Setup(this, GameCurrencies.Crystal, true);
		Statusbar.Activate(true, true, true, GameCurrencies.Crystal, GameCurrencies.Premium, false);
	}

	public override void TriggerClose()
	{
		base.TriggerClose();

		Statusbar.Deactivate();
	}
	#endregion

	#region upgrade

	/// <summary>
	/// Does nothing while a popup is open or the active row is at its maximum size. The price
	/// depends on the current MaximumActive; the callback given to the pay popup adds one active
	/// slot, pays and re-checks the active row's scroller.
	/// </summary>
	public void PerformActiveUpgrade()
	{
		if (MenuController.Instance.ActivePopup != null) { return; }

		if (SBonusItemDataContainer.Instance.IsActiveAtMaximumSize) { return; }

		Price price = SBonusItemDataContainer.GetActiveUpgradePrice(SBonusItemDataContainer.Instance.MaximumActive);
		UIPopupPay popup = (UIPopupPay)MenuController.Instance.ShowPopup(Popups.Pay);
		popup.SetTitle("popup_AddActive");
		popup.Setup(price, () =>
		{
            SBonusItemDataContainer.Instance.UpgradeActive(1);
			price.Pay();

            StartCoroutine(this.CheckActiveItemsScroller());
        }, false);
	}

	public void PerformStackUpgrade()
	{
		if (MenuController.Instance.ActivePopup != null) { return; }

		// The price argument is MaximumStack / 3 + 1 in integer division, so MaximumStack 9 and 10
		// both give 4.
		Price price = SBonusItemDataContainer.GetStackedUpgradePrice(SBonusItemDataContainer.Instance.MaximumStack / 3 + 1);
		UIPopupPay popup = (UIPopupPay)MenuController.Instance.ShowPopup(Popups.Pay);
		popup.SetTitle("popup_AddStack");
		popup.Setup(price, () =>
		{
            SBonusItemDataContainer.Instance.UpgradeStack();
			price.Pay();
		}, false);
	}

    #endregion

    #region helper

    private void DisableSnap()
    {
        this.snapToPosition = false;
    }

    /// <summary>
    /// Forces a canvas layout pass so rect sizes are current. When snapping, it stops the storage
    /// scroll and jumps to the top (vertical normalized position 1). The storage ScrollRect is
    /// enabled only when the content is taller than its viewport.
    /// </summary>
    private void RecalculateDimensions(bool snapPosition = true)
    {
        Canvas.ForceUpdateCanvases();

        RectTransform storage = (RectTransform)StorageContent.parent;

        snapToPosition = snapPosition;

        if (snapToPosition)
        {
            storage.GetComponent<ScrollRect>().velocity = Vector2.zero;
            storage.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            snapToPosition = false;
        }

        storage.GetComponent<ScrollRect>().enabled = StorageScroller.rect.height < StorageContent.rect.height;
    }
    
    /// <summary>
    /// Waits for the end of the frame so layout has sized the active row, then enables its
    /// ScrollRect only when the content is wider than the visible area.
    /// </summary>
    private IEnumerator CheckActiveItemsScroller()
    {
        yield return new WaitForEndOfFrame();

        ActiveItemsScroller.GetComponent<ScrollRect>().enabled = ActiveItemsScroller.rect.width < ActiveItemsContent.rect.width;
    }

	/// <summary>
	/// Drag-start handler: reparents the item onto DragArea keeping its world position, drops a
	/// stale preview, clears droppable marks and marks the empty merge slot.
	/// </summary>
	public void ParentToDragLayer(Transform itemTransform)
	{
        itemTransform.SetParent(this.DragArea, true);
		this.RefreshMergeArea(itemTransform);
		this.RefreshSlots();
		this.RefreshPossibleMergeSlots(itemTransform);
	}

    #endregion
}
