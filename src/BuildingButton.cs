/*
 * A Selectable for the left mouse button that tells a short click apart from a held press.
 * Pressing invokes onPress and starts a countdown. Update then counts down each frame while the
 * button is held and reports progress through onTick. When the countdown reaches zero, onLongClick
 * fires and then repeats at a shorter interval. A click that follows a long press is swallowed, so
 * onClick fires only for short presses. Visual state is not drawn by Selectable; instead, state
 * names are passed to onStateChange for a listener to act on.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingButton : Selectable, IPointerClickHandler, IEventSystemHandler
{
    private const float threshold = 0.1f;
    private const float longClickRetriggerTime = 0.1f;
    /// <summary>
    /// Seconds a press must be held before the first long click; repeats after that use
    /// longClickRetriggerTime.
    /// </summary>
    private const float longClickStartTime = 1f;

    public StateDelegate
        onStateChange;

    private readonly TickEvent _onTick = new TickEvent();
    private readonly Button.ButtonClickedEvent _onPress = new Button.ButtonClickedEvent();
    private readonly Button.ButtonClickedEvent _onRelease = new Button.ButtonClickedEvent();
    private readonly Button.ButtonClickedEvent _onClick = new Button.ButtonClickedEvent();

    public readonly Button.ButtonClickedEvent _onLongClick = new Button.ButtonClickedEvent();

    private bool isPointerDown;
    private bool isLongClickEnabled = true;
    private float triggerTimer;
    private bool wasLongClick;

    public TickEvent onTick
    {
        get { return _onTick; }
    }

    public Button.ButtonClickedEvent onPress
    {
        get { return _onPress; }
    }

    public Button.ButtonClickedEvent onRelease
    {
        get { return _onRelease; }
    }

    public Button.ButtonClickedEvent onClick
    {
        get { return _onClick; }
    }

    public Button.ButtonClickedEvent onLongClick
    {
        get { return _onLongClick; }
    }

    public bool IsLongClickEnabled
    {
        get { return isLongClickEnabled; }
        set { isLongClickEnabled = value; }
    }

    /// <summary>
    /// Ignores non-left buttons and presses while not interactable. Otherwise it arms the
    /// long-click countdown and clears wasLongClick, so flags from an earlier press never carry
    /// over.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!IsInteractable())
        {
            return;
        }

        // Selects the button in the event system only when it takes part in navigation.
        if (navigation.mode != Navigation.Mode.None)
        {
            EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        triggerTimer = longClickStartTime;
        if (_onPress != null)
        {
            _onPress.Invoke();
        }

        isPointerDown = true;
        wasLongClick = false;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // A press that already produced a long click does not also count as a click.
        if (wasLongClick)
        {
            return;
        }

        Click();

        if (onStateChange != null)
        {
            // Reports Pressed to listeners after the click handlers have run.
            onStateChange(SelectionState.Pressed.ToString());
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // eventData may be null here; in that case the release is still handled.
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // After a long click, pushes a state report so listeners can leave the held look.
        if (wasLongClick)
        {
            DoStateTransition(SelectionState.Normal, true);
        }

        if (_onRelease != null)
        {
            _onRelease.Invoke();
        }

        isPointerDown = false;
    }

    private void Update()
    {
        // Runs only while the button is held and long clicks are enabled.
        if (!isPointerDown || !IsLongClickEnabled)
        {
            return;
        }

        triggerTimer -= Time.deltaTime;

        // onTick gets a 0-to-1 progress value. In the first phase, after 0.25 s the timer is at
        // 0.75, so progress is 1 - 0.75/1 = 0.25. In a repeat phase the timer restarts at 0.1, so
        // after 0.05 s progress is 1 - 0.05/0.1 = 0.5.
        if (_onTick != null)
        {
            if (wasLongClick)
            {
                _onTick.Invoke(1f - triggerTimer / longClickRetriggerTime);
            }
            else
            {
                _onTick.Invoke(1f - triggerTimer / longClickStartTime);
            }
        }

        if (triggerTimer <= 0f)
        {
            // Once this is set, later ticks measure against the retrigger interval and the
            // following click is ignored.
            wasLongClick = true;

            if (_onLongClick != null)
            {
                _onLongClick.Invoke();
                MenuController.Instance.DisableQuickUpgradeHelp();
            }

            // Restarts the countdown so a held press fires onLongClick every 0.1 s.
            triggerTimer = longClickRetriggerTime;
        }
    }

    /// <summary>
    /// Skips Selectable's visual transition and hands the name of currentSelectionState to
    /// onStateChange; the state argument is not read.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        if (onStateChange != null)
        {
            onStateChange(currentSelectionState.ToString());
        }
    }

    /// <summary>
    /// Maps the pointer into the sprite's texture and returns true when that pixel's alpha is at or
    /// below threshold. Example: with a rect 200 wide and a texture 100 wide, local x -50 scales to
    /// -25, and adding 50 gives pixel column 25. Adding half the texture size treats the local
    /// origin as the rect's center.
    /// </summary>
    private bool IsPreciselyOver(PointerEventData data)
    {
        if (interactable)
        {
            var sprite = GetComponent<Image>().sprite;
            var texture = sprite.texture;
            var rect = GetComponent<RectTransform>();
            Vector2 localpoint;

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), data.position,
                data.pressEventCamera, out localpoint))
            {
                return false;
            }

            var pixelUV = new Vector2(localpoint.x*(texture.width/rect.rect.width),
                localpoint.y*(texture.height/rect.rect.height));

            pixelUV.x += texture.width/2;
            pixelUV.y += texture.height/2;
            return texture.GetPixel((int) pixelUV.x, (int) pixelUV.y).a <= threshold;
        }

        return false;
    }

    /// <summary>
    /// Fires onClick only when the component is active and interactable.
    /// </summary>
    private void Click()
    {
        if (!IsActive() || !IsInteractable())
        {
            return;
        }

        _onClick.Invoke();
    }

    public class TickEvent : UnityEvent<float>
    {
    }

    public delegate void StateDelegate([CanBeNull] string state);
}
