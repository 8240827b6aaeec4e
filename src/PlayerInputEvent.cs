/*
 * Static hub that relays pointer events. Input sources call the Perform methods, which raise
 * Press, Release or Click with a position, or Drag with a movement delta, and do nothing while an
 * event has no subscribers.
 */
using UnityEngine;

public class PlayerInputEvent
{
    public delegate void ClickAction(Vector3 pos);

    public static event ClickAction Press;
    public static event ClickAction Drag;
    public static event ClickAction Release;
    public static event ClickAction Click;

    public static void PerformPress(Vector3 pos)
    {
        if (Press != null)
        {
            Press(pos);
        }
    }

    public static void PerformDrag(Vector3 delta)
    {
        if (Drag != null)
        {
            Drag(delta);
        }
    }

    public static void PerformRelease(Vector3 pos)
    {
        if (Release != null)
        {
            Release(pos);
        }
    }

    public static void PerformClick(Vector3 pos)
    {
        if (Click != null)
        {
            Click(pos);
        }
    }
}
