/*
 * Turns left-button mouse state into the PlayerInputEvent sequence: Press when the button goes
 * down, Drag on each held frame after that, and Release when it goes up. A Click comes before the
 * Release when the hold was short enough.
 */
using UnityEngine;

public class MouseControl : InputControl
{
    private bool performClickLeft;
    private float timer;
    private Vector3 lastPosition;

    public MouseControl()
    {
        // Setting Enabled to true through the base setter also makes this instance
        // InputControl.Current.
        Enabled = Application.isWebPlayer ||
             Application.isEditor ||
             Application.platform == RuntimePlatform.WindowsPlayer;
    }

    protected override void CheckInput(float deltaTime)
    {
        if (Input.GetMouseButton((int)CLICK_MOUSE.LEFT))
        {
            // Timer adds up the deltaTime it is given, so under bullet time the hold is measured
            // in scaled time.
            timer += deltaTime;
            if (Input.GetMouseButtonDown((int)CLICK_MOUSE.LEFT) && !performClickLeft)
            {
                performClickLeft = true;
                PlayerInputEvent.PerformPress(Input.mousePosition);
            }
            else
            {
                // The delta is previous minus current, so moving the mouse 5 pixels right sends x
                // = -5.
                PlayerInputEvent.PerformDrag(lastPosition - Input.mousePosition);
            }

            lastPosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp((int)CLICK_MOUSE.LEFT))
        {
            // A hold of at most ClickThreshold, 0.2 seconds by default, counts as a click. With
            // LeftShift held, 9 more clicks follow, 10 in all.
            if (performClickLeft && timer <= ClickThreshold)
            {
                PlayerInputEvent.PerformClick(Input.mousePosition);

                if (Input.GetKey(KeyCode.LeftShift))
                {
                    for (int i = 0; i < 9; i++)
                    {
                        PlayerInputEvent.PerformClick(Input.mousePosition);
                    }
                }
            }

            // These reset on every release, so the next press starts a fresh hold, and Release
            // fires whether or not a click did.
            timer = 0f;
            performClickLeft = false;
            PlayerInputEvent.PerformRelease(Input.mousePosition);
        }
    }
}
