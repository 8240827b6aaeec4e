/*
 * Holds at most one bonus item icon as a child and tells a short tap apart from a long press. A
 * press on an item starts a timer in Update, and once the timer reaches PressTimerMax the item's
 * drag begins. A release before that, with less than 3 pixels of movement, opens the item tooltip
 * instead. The mode and whether the slot is occupied decide whether items may be dropped here and
 * whether the empty-slot icon shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

public class UIBonusItemSlot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    float pressTimer = 0f;
    bool pressed = false;
    /// <summary>
    /// Shared by all slots. 0 means not yet loaded, and OnPointerDown then reads it from the
    /// formula evaluator.
    /// </summary>
    static float PressTimerMax = 0f;
    private Vector3 pressStart;

    public enum Modes
    {
        Default,
        Merge,
        MergeResult
    }

    private Modes mode = Modes.Default;

    public Image SlotIcon;

    public UIBonusItem ItemInSlot
    {
        get
        {
            if (transform.childCount > 0)
            {
                return GetComponentInChildren<UIBonusItem>(true);
            }
            else
            {
                return null;
            }
        }
        set
        {

            if (value == null)
            {
                if (ItemInSlot != null)
                {
                    // Destroyed immediately rather than at the end of the frame, so the
                    // RefreshDroppable call below already sees an empty slot.
                    DestroyImmediate(ItemInSlot.gameObject);
                }
            }
            else if (ItemInSlot == null)
            {
                UIBonusItem item = value;
                item.transform.SetParent(transform);
                item.transform.SetAsLastSibling();
                item.transform.localScale = Vector3.one;
                item.transform.position = Vector3.zero;
                item.FitInParent(item.transform);
            }
            else
            {
                // An occupied slot keeps its current item, and the new one is not reparented.
                Debug.LogError("Slot has already an item! " + name);
            }
            RefreshDroppable();
        }
    }

    public Modes Mode
    {
        get { return mode; }
        set
        {
            mode = value;
            RefreshDroppable();
        }
    }

    public void RefreshDroppable(bool disable = false)
    {
        UISlot slot = GetComponent<UISlot>();
        switch (mode)
        {
            case Modes.MergeResult:
                slot.CanBeDroppedOn = false;
                break;
            case Modes.Default:
                slot.CanBeDroppedOn = true;
                break;
            case Modes.Merge:
                slot.CanBeDroppedOn = true;
                break;
            default:
                break;
        }
        // A true disable argument makes the slot undroppable whatever the mode.
        slot.CanBeDroppedOn &= !disable;

        if (SlotIcon != null)
        {
            SlotIcon.enabled = ItemInSlot == null;
        }
    }

    public void SetSlotActive(bool isActive)
    {
        GetComponent<UISlot>().IsActiveSlot = isActive;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignores an empty slot, and an item that is linked to a merge partner while not being the
        // copy inside the merge.
        if (ItemInSlot == null || (ItemInSlot.IsLinkedToMerge && !ItemInSlot.IsInMerge))
        {
            return;
        }

        pressTimer = 0f;
        pressed = true;
        if (PressTimerMax == 0f)
        {
            PressTimerMax = (float)ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("dragPressTimer");
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        if (ItemInSlot != null && pressTimer < PressTimerMax)
        {
            if (Mathf.Abs((eventData.position - eventData.pressPosition).magnitude) < 3f)
            {
                GetComponentInParent<UIScreenItems>().SpawnItemTooltip(ItemInSlot);
            }
        }
    }

    public void Update()
    {
        if (pressed && ItemInSlot != null)
        {
            pressTimer += Time.deltaTime;

            // Clearing pressed starts the drag only once. The timer then stays at or above the
            // limit, so the following OnPointerUp shows no tooltip.
            if (pressTimer >= PressTimerMax)
            {
                ItemInSlot.DragAndDrop.OnBeginDrag();
                pressed = false;
            }
        }
    }
}
