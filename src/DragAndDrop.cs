/*
 * Drags bonus-item UI objects with the mouse between storage, active, merge and merge-input slots.
 * OnBeginDrag claims the static CurrentlyDragged slot and disables the enclosing ScrollRect.
 * Update makes the item follow the mouse until the left button is released. OnEndDrag then picks a
 * nearby active slot, asks UIScreenItems whether the move is allowed, and merges, swaps, moves or
 * sends the item back. Each placement goes through MoveToSlot, which either snaps and reparents at
 * once or eases over 0.15 s and reparents when the easing ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragAndDrop : MonoBehaviour
{
    private const float EasingTimerMax = 0.15f;

    public delegate void DragDelegate(Transform trigger);

    public DragDelegate OnStart;
    public DragDelegate OnStep;
    public DragDelegate OnEnd;

    private bool isDragging;
    private ScrollRect scrollRect;

    private bool easing;
    private Vector3 easingStart;
    private Vector3 easingDestination;
    private float easingTimer;
    private Transform targetTransform;

    /// <summary>
    /// Only one object may be dragged at a time; this is null when no drag is running.
    /// </summary>
    public static GameObject CurrentlyDragged { get; private set; }

    public bool CanBeDragged { get; set; }

    public Transform StartParent { get; set; }

    private void Update()
    {
        // Release is polled here rather than through UI events, so OnEndDrag runs on every
        // mouse-up; it does nothing unless this object is the current drag.
        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
            OnEndDrag();
        }

        if (isDragging)
        {
            OnDrag();
        }

        if (easing)
        {
            easingTimer += Time.deltaTime;
            var diff = easingDestination - easingStart;
            // Linear easing: after 0.075 s of 0.15 s, the item sits halfway between start and
            // destination.
            var currenDiff = diff*(easingTimer/EasingTimerMax);
            transform.position = easingStart + currenDiff;

            // When time runs out, the item snaps exactly to the destination, is reparented there,
            // and the slot it landed in is refreshed.
            if (easingTimer > EasingTimerMax)
            {
                easing = false;
                transform.position = easingDestination;
                transform.SetParent(targetTransform, true);

                var slot = GetComponentInParent<UIBonusItemSlot>();
                slot.RefreshDroppable(false);
            }
        }
    }

    public void OnBeginDrag()
    {
        // A new drag is refused while another object is being dragged.
        if (CanBeDragged && CurrentlyDragged == null)
        {
            StartParent = transform.parent;
            CurrentlyDragged = gameObject;
            isDragging = true;

            scrollRect = GetComponentInParent<ScrollRect>();
            if (scrollRect != null)
            {
                scrollRect.enabled = false;
            }

            if (OnStart != null)
            {
                OnStart(transform);
            }
        }
    }

    public void OnEndDrag()
    {
        // Only the object that started the drag handles the drop.
        if (CanBeDragged && CurrentlyDragged == gameObject)
        {
            var desiredParent = GetDesiredParent();
            if (desiredParent != null)
            {
                // CheckItemMove decides whether this drop is allowed; a refused drop goes to the
                // failure branch below.
                if (UIScreenItems.Instance.CheckItemMove(this, desiredParent))
                {
                    // The target's UISlot decides the branch; its UIBonusItemSlot supplies the
                    // item already there and the slot mode.
                    var slot = desiredParent.GetComponent<UISlot>();
                    var bonusSlot = desiredParent.GetComponent<UIBonusItemSlot>();

                    if (slot != null)
                    {
                        var item = GetComponent<UIBonusItem>();
                        if (bonusSlot.ItemInSlot != null)
                        {
                            // Same data as the occupant: the drop completes a merge, so the
                            // occupant's link is dropped and this copy is destroyed.
                            if (item.Data == bonusSlot.ItemInSlot.Data)
                            {
                                //Merge completed
                                bonusSlot.ItemInSlot.UnlinkFromMerge();
                                Destroy(gameObject);
                            }
                            else
                            {
                                // A merge item dropped on a different item: a new merge copy of
                                // the occupant is made in the start slot. This item's partner
                                // moves into the target, and the occupant goes to the partner's
                                // old slot and is linked to the new copy. This copy is then
                                // destroyed.
                                if (item.IsInMerge)
                                {
                                    //Fail and item is from merge

                                    var newOriginalItem = UIScreenItems.Instance.CreateItemInSlot(StartParent.GetComponent<UIBonusItemSlot>(), bonusSlot.ItemInSlot.Data);
                                    newOriginalItem.IsInMerge = true;

                                    var oldUsedItem = bonusSlot.ItemInSlot;

                                    var oldOriginalParent =
                                        item.MergeLinkPartner.GetComponentInParent<UIBonusItemSlot>().transform;

                                    MoveToSlot(item.MergeLinkPartner.DragAndDrop, desiredParent, false);
                                    MoveToSlot(oldUsedItem.DragAndDrop, oldOriginalParent, false);

                                    oldUsedItem.LinkToMerge(newOriginalItem);

                                    item.MergeLinkPartner.UnlinkFromMerge();
                                    Destroy(gameObject);
                                }
                                else
                                {
                                    // A non-merge item dropped on an occupied merge slot removes
                                    // the occupant after unlinking its partner.
                                    if (bonusSlot.Mode == UIBonusItemSlot.Modes.Merge)
                                    {
                                        //Special Case in which the old Item is destroyed and a Merge beginns

                                        bonusSlot.ItemInSlot.MergeLinkPartner.UnlinkFromMerge();
                                        Destroy(bonusSlot.ItemInSlot.gameObject);
                                    }
                                    else
                                    {
                                        //if item is not in merge, we swap them
                                        var oldItem = bonusSlot.ItemInSlot;

                                        // Otherwise the two items swap. Their data is swapped in
                                        // the container, both refresh their active flag from their
                                        // data, and the occupant eases back to this item's start
                                        // slot.
                                        SBonusItemDataContainer.Instance.SwapItems(item.Data,
                                            bonusSlot.ItemInSlot.Data);

                                        oldItem.SetItemActivity(oldItem.Data.IsActive);

                                        item.SetItemActivity(item.Data.IsActive);

                                        MoveToSlot(bonusSlot.ItemInSlot.GetComponent<DragAndDrop>(), StartParent, true);
                                    }
                                }
                            }
                        }

                        // In a merge slot, a fresh item does not move itself: a linked copy is
                        // created in the slot and the original snaps back to where it started.
                        if (bonusSlot.Mode == UIBonusItemSlot.Modes.Merge && !item.IsInMerge)
                        {
                            var newItemForMerge = UIScreenItems.Instance.CreateItemInSlot(bonusSlot, item.Data);
                            newItemForMerge.IsInMerge = true;
                            item.LinkToMerge(newItemForMerge);

                            MoveToSlot(this, StartParent, false);
                        }
                        else
                        {
                            // Other drops move the item itself. It takes the slot's active flag,
                            // the container records the move, and the item is marked as in merge
                            // only when the target is a merge slot.
                            item.SetItemActivity(slot.IsActiveSlot);
                            SBonusItemDataContainer.Instance.MoveItem(item.Data);
                            item.IsInMerge = bonusSlot.Mode == UIBonusItemSlot.Modes.Merge;

                            MoveToSlot(this, desiredParent, false);

                            // Moving into a default slot while still linked clears the partner
                            // slot's item reference.
                            if (bonusSlot.Mode == UIBonusItemSlot.Modes.Default && item.MergeLinkPartner != null)
                            {
                                item.MergeLinkPartner.GetComponentInParent<UIBonusItemSlot>().ItemInSlot = null;
                            }
                        }
                    }
                    else
                    {
                        // A target without a UISlot sends the item back with easing.
                        MoveToSlot(this, StartParent, true);
                    }
                }
                else
                {
                    //Failed Swaps for Merge-Mode

                    var easingNecessary = true;
                    // Items coming from either merge input snap back instead of easing; the merge
                    // failure is then shown.
                    if (StartParent == UIScreenItems.Instance.MergeLeft.transform ||
                        StartParent == UIScreenItems.Instance.MergeRight.transform)
                    {
                        easingNecessary = false;
                    }
                    MoveToSlot(this, StartParent, easingNecessary);

                    UIScreenItems.Instance.ShowMergeFail();
                }
            }
            else
            {
                MoveToSlot(this, StartParent, true);
            }

            // Cleared only after the drop is resolved, so the scroll view and OnEnd are restored
            // once per drag.
            CurrentlyDragged = null;

            if (scrollRect != null)
            {
                scrollRect.enabled = true;
            }

            if (OnEnd != null)
            {
                OnEnd(transform);
            }
        }
    }

    /// <summary>
    /// Searches storage, merge items, active items, then the left and right merge slots, and
    /// returns the first active slot within 80 units. When several slots are in range, search order
    /// decides, not distance. Returns null when no slot is near.
    /// </summary>
    public Transform GetDesiredParent()
    {
        Transform desiredTransform = null;

        desiredTransform = SearchArray(
            UIScreenItems.Instance.StorageContent.GetComponentsInChildren<UISlot>());
        if (desiredTransform != null)
        {
            return desiredTransform;
        }

        desiredTransform = SearchArray(
            UIScreenItems.Instance.MergeItemsContent.GetComponentsInChildren<UISlot>());
        if (desiredTransform != null)
        {
            return desiredTransform;
        }

        desiredTransform = SearchArray(
            UIScreenItems.Instance.ActiveItemsContent.GetComponentsInChildren<UISlot>());

        if (desiredTransform != null)
        {
            return desiredTransform;
        }

        desiredTransform = IsSlotDesired(UIScreenItems.Instance.MergeLeft.GetComponent<UISlot>());
        if (desiredTransform != null)
        {
            return desiredTransform;
        }
        desiredTransform = IsSlotDesired(UIScreenItems.Instance.MergeRight.GetComponent<UISlot>());

        return desiredTransform;
    }

    private Transform SearchArray(UISlot[] slots)
    {
        Transform desiredTransform = null;

        foreach (var uiSlot in slots)
        {
            desiredTransform = IsSlotDesired(uiSlot);
            if (desiredTransform != null)
            {
                return desiredTransform;
            }
        }

        return null;
    }

    private Transform IsSlotDesired(UISlot slotToCheck)
    {
        if (!slotToCheck.gameObject.activeInHierarchy)
        {
            return null;
        }
        // Example: a slot 60 units from the item counts; one 80 units away does not.
        if (Vector3.Distance(slotToCheck.transform.position, transform.position) < 80)
        {
            return slotToCheck.transform;
        }
        return null;
    }

    public void OnDrag()
    {
        if (CanBeDragged && CurrentlyDragged == gameObject)
        {
            // The item's world position is set to the mouse's screen position each frame.
            transform.position = Input.mousePosition;
            if (OnStep != null)
            {
                OnStep(transform);
            }
        }
    }

    /// <summary>
    /// Acts on the given item, which may be another DragAndDrop. With easing, the item is lifted
    /// into the drag layer found above this object and its own Update finishes the move. Without
    /// easing, it is placed, reparented and made the first sibling at once.
    /// </summary>
    private void MoveToSlot(DragAndDrop item, Transform transformOfSlot, bool ease)
    {
        if (ease)
        {
            item.easing = true;
            item.easingStart = item.transform.position;
            item.easingDestination = transformOfSlot.position;
            item.easingTimer = 0;
            item.targetTransform = transformOfSlot;

            var screenItems = GetComponentInParent<UIScreenItems>();

            screenItems.ParentToDragLayer(item.transform);
        }
        else
        {
            item.transform.position = transformOfSlot.position;
            item.transform.SetParent(transformOfSlot, true);
            item.transform.SetAsFirstSibling();
        }
    }
}
