/*
 * Follows PlayerInputEvent while enabled, turning drags into a vertical slide speed and running
 * that speed through Delta. Drag sets the speed from the scaled delta, press stops sliding, and
 * release lets Update decay the speed frame by frame until it is near zero or the camera sits at a
 * bound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    #region EditorFields

    public Camera ActiveCamera;
    /// <summary>
    /// Sliding stops only when the camera's y equals a bound exactly.
    /// </summary>
    public float MaximumY = 12.3f;
    public float MinimumY = -14f;

    #endregion

    private float SlideSpeed;

    public bool IsSliding { get; private set; }

    private void OnEnable()
    {
        PlayerInputEvent.Drag += Move;
        PlayerInputEvent.Release += EnableSlide;
        PlayerInputEvent.Press += DisableSlide;
    }

    private void OnDisable()
    {
        PlayerInputEvent.Drag -= Move;
        PlayerInputEvent.Release -= EnableSlide;
        PlayerInputEvent.Press -= DisableSlide;
    }

    /// <summary>
    /// Handles the movement speed decay
    /// </summary>
    private void Update()
    {
        if (IsSliding)
        {
            // Each frame keeps 95% of the speed, so 0.2 goes to 0.19 and then 0.1805. The speed
            // snaps to zero below 0.0005, which ends the slide; the decay is per frame, not per
            // second.
            SlideSpeed = Mathf.Lerp(SlideSpeed, 0, 0.05f);
            if (Mathf.Abs(SlideSpeed) < 0.0005f)
            {
                SlideSpeed = 0;
            }

            Delta();
            IsSliding = (SlideSpeed != 0 && !(
                            ActiveCamera.transform.position.y == MinimumY
                         || ActiveCamera.transform.position.y == MaximumY));
        }
    }

    /// <summary>
    /// Moves the camera according to a delta change
    /// </summary>
    /// <param name="delta"></param>
    public void Move(Vector3 delta)
    {
        // Only the y of the scaled drag becomes the speed; a drag of 10 gives 0.5.
        delta *= 0.05f;
        IsSliding = false;
        SlideSpeed = delta.y;
        Delta();
    }

    /// <summary>
    /// Disables the slide motion
    /// </summary>
    /// <param name="position"></param>
    public void DisableSlide(Vector3 position)
    {
        IsSliding = false;
        SlideSpeed = 0;
    }

    /// <summary>
    /// Enables the slide motion
    /// </summary>
    /// <param name="position"></param>
    public void EnableSlide(Vector3 position)
    {
        IsSliding = true;
    }

    private void Delta()
    {
    }
}
