/*
 * A Selectable with separate Clicked and LongClicked events. Pressing starts a coroutine that
 * waits TriggerTime in unscaled time and fires LongClicked. With ContiniousTriggering on, it
 * restarts itself with RetriggerTime so a held press repeats; releasing stops it. Pointer clicks
 * and submit fire Clicked, and submit also shows the pressed state for the color fade duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LongClickButton : Selectable, IPointerClickHandler, ISubmitHandler
{
    private float currentMaximumTime;
    private Coroutine longClickCoroutine;

    /// <summary>
    /// Defaults: the first long click comes after 1 s, then one every 0.1 s, with repeating on.
    /// </summary>
    protected LongClickButton()
    {
        ContiniousTriggering = true;
        IsLongClickEnabled = true;

        TriggerTime = 1f;
        RetriggerTime = 0.1f;
    }

    public bool IsLongClickEnabled { get; set; }
    public bool ContiniousTriggering { get; set; }
    public float TriggerTime { get; set; }
    public float RetriggerTime { get; set; }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        if (!IsLongClickEnabled)
        {
            return;
        }

        currentMaximumTime = TriggerTime;
        longClickCoroutine = StartCoroutine(OnPress());
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        if (longClickCoroutine == null)
        {
            return;
        }

        // If long clicks were disabled during the press, the running coroutine sees the flag and
        // ends on its own without firing.
        if (!IsLongClickEnabled)
        {
            return;
        }

        StopCoroutine(longClickCoroutine);

        longClickCoroutine = null;
    }

    /// <summary>
    /// Counts unscaled time, so long clicks work whatever the time scale. Example: holding for 1.3
    /// s with the defaults fires at 1 s, then at about 1.1, 1.2 and 1.3 s.
    /// </summary>
    private IEnumerator OnPress()
    {
        float elapsedTime = 0;
        while (elapsedTime < currentMaximumTime && IsLongClickEnabled)
        {
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if (IsLongClickEnabled)
        {
            if (LongClicked != null)
            {
                LongClicked.Invoke();
            }

            if (ContiniousTriggering)
            {
                currentMaximumTime = RetriggerTime;
                // The field is replaced with the new coroutine, so OnPointerUp stops whichever one
                // is current.
                StopCoroutine(longClickCoroutine);
                longClickCoroutine = StartCoroutine(OnPress());
            }
        }
    }

    // If this button is actively clicked
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        Click();
    }

    private void Click()
    {
        if (!IsActive() || !IsInteractable())
        {
            return;
        }

        Clicked.Invoke();
    }

    /// <summary>
    /// Clicked fires first; the pressed look is shown only if the button is still active and
    /// interactable.
    /// </summary>
    public virtual void OnSubmit(BaseEventData eventData)
    {
        Click();

        if (!IsActive() || !IsInteractable())
        {
            return;
        }

        DoStateTransition(SelectionState.Pressed, false);
        StartCoroutine(OnFinishSubmit());
    }

    /// <summary>
    /// Waits the color fade duration in unscaled time, then returns to the current state's look.
    /// </summary>
    private IEnumerator OnFinishSubmit()
    {
        var fadeTime = colors.fadeDuration;
        float elapsedTime = 0;

        while (elapsedTime < fadeTime)
        {
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        DoStateTransition(currentSelectionState, false);
    }

    public class LongClickEvent : UnityEvent
    {
    }

    [SerializeField] private LongClickEvent clicked = new LongClickEvent();
    [SerializeField] private LongClickEvent longClicked = new LongClickEvent();

    public LongClickEvent Clicked
    {
        get { return clicked; }
    }

    public LongClickEvent LongClicked
    {
        get { return longClicked; }
    }
}
