using UnityEngine;


/// <summary>
/// Class for registering touch-based user input to the PlayerInputEvent.
/// Has a click timer seperately for every finger that presses at the same time.
/// </summary>
public class TouchControl : InputControl
{

    /// <summary>
    /// Creates a new instance of the TouchControl-class.
    /// </summary>
    public TouchControl()
        : base()
    {
        // Touch input is switched off in the web player, the editor and the Windows player, so
        // mouse-style controls there do not receive touches twice.
        Enabled = !Application.isWebPlayer 
            && !Application.isEditor
            && Application.platform != RuntimePlatform.WindowsPlayer;
    }



    /// <summary>
    /// Press time of the single-finger path; it is only set on Began, so a release without a
    /// preceding Began compares against the last single press.
    /// </summary>
    float singlePressTime;
    /// <summary>
    /// Press time per finger id for the multi-touch path; an entry lives from Began until Ended or
    /// Canceled of that finger.
    /// </summary>
    System.Collections.Generic.Dictionary<int, float> pressedTimes = new System.Collections.Generic.Dictionary<int, float>();

    /// <summary>
    /// Checks for touches on the screen and passes them to the PlayerInputEvent.
    /// </summary>
    /// <param name="deltaTime">Since last call.</param>
    protected override void CheckInput(float deltaTime)
    {
        // Abort if no touch-input. Jump to start after an if-statement is false anyway.
        if (Input.touchCount == 0) { }
        // If there is a single touch only: Use drag, press, release and perhaps click.
        else if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);


            // Each touch phase maps to exactly one event, except a release, which may add a click.
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    PlayerInputEvent.PerformPress(touch.position);
                    // Save time for later click calculation
                    singlePressTime = Time.time;
                    break;
                case TouchPhase.Moved:
                    PlayerInputEvent.PerformDrag(touch.deltaPosition);
                    break;
                // A resting finger still reports a zero drag each frame so listeners see the drag
                // continue.
                case TouchPhase.Stationary:
                    PlayerInputEvent.PerformDrag(Vector2.zero);
                    break;
                case TouchPhase.Ended:
                // A cancelled touch is treated like a lift-off, so every press gets a matching
                // release.
                case TouchPhase.Canceled:
                    PlayerInputEvent.PerformRelease(touch.position);
                    // A finger that began in the multi-touch path ends its entry here as well.
                    pressedTimes.Remove(touch.fingerId);
                    // Did user click enough time at the (therefore not translated) same position?
                    if (Mathf.Abs(singlePressTime - Time.time) < ClickThreshold)
                    {
                        PlayerInputEvent.PerformClick(touch.position);
                    }
                    break;
            }
        }
        // There is more than one touch: Use a click-timer for every new finger.
        else // (Input.touchCount > 1)
        {
            Touch touch;
            // With several fingers down only clicks are raised; press, drag and release are not
            // sent at all.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                {
                    // A finger id already present keeps its first press time, so a repeated Began
                    // does not restart the timer.
                    if (!pressedTimes.ContainsKey(touch.fingerId))
                    {
                        pressedTimes.Add(touch.fingerId, Time.time);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (pressedTimes.ContainsKey(touch.fingerId))
                    {
                        float time;
                        if (pressedTimes.TryGetValue(touch.fingerId, out time))
                        {
                            // Here the bound is inclusive, unlike the single-touch path where a
                            // hold of exactly ClickThreshold is not a click.
                            if (Mathf.Abs(Time.time - time) <= ClickThreshold)
                            {
                                PlayerInputEvent.PerformClick(touch.position);
                            }
                        }
                        // The entry is removed on every release, clicked or not, so a reused
                        // finger id starts a fresh timer.
                        pressedTimes.Remove(touch.fingerId);

                    }
                }
            }
        }
    }
}
