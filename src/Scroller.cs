using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates the first child's anchored y towards a target over a set time, with an optional
/// decaying shake.
/// </summary>
public class Scroller : MonoBehaviour
{
    public delegate void ScrollEvent();
    public ScrollEvent OnStart;
    public ScrollEvent OnEnd;

    private float timeMax = 0.5f;
    private float scrollToY = 0;
    private bool isScrolling = false;
    private RectTransform toScroll;
    private float time = 0;
    private bool isSkipping = false;
    private bool lockScrollAfterAnimation = false;
    private float initialAnchorPositionY;
    private Shaker shaker = new Shaker();

    #region Properties
    /// <summary>
    /// Divides by timeMax, so a ScrollTo or SkipScroll with a time of zero gives infinity or NaN.
    /// </summary>
    public float NormalizedTime { get { return time / timeMax; } }

    public float ScrollY { get { return toScroll.anchoredPosition.y; } }

    public static float NormalizedScrollPosition;

    private class Shaker
    {
        const float friction = 0.025f;
        /// <summary>
        /// Sin of 8 Pi times t plus Pi/2 starts at its peak and completes four oscillations across
        /// the shake.
        /// </summary>
        const float stretch = 25.132742f; // 8 * Pi
        const float offset = 1.5707964f; // 0.5 * Pi
        const float amplitudeMax = 1;
        /// <summary>
        /// Min is larger than max; Random.Range still returns a value between them, so the peak is
        /// 16 to 20 units.
        /// </summary>
        const float amplitudeMin = 1.25f;
        const float amplitudeFactor = 16;

        private float initialAmplitude = 0;
        private float timer = 0;
        private float duration = 0;

        public bool IsActive { get { return timer < duration; } }
        public float Amplitude { get; private set; }

        public void Start(float duration)
        {
            // A shake already running is not restarted or extended.
            if (IsActive)
            {
                return;
            }
            this.duration = duration;
            timer = 0;
            initialAmplitude = UnityEngine.Random.Range(amplitudeMin, amplitudeMax) * amplitudeFactor;
            Amplitude = initialAmplitude;
        }

        public void Tick(float deltaTime)
        {
            // Clamped to duration so IsActive turns false exactly when the time is used up.
            timer = Mathf.Min(timer + deltaTime, duration);
            Amplitude = Shake(timer, duration);
        }

        private float Shake(float time, float duration)
        {
            float t = Mathf.Clamp01(time / duration);
            return initialAmplitude * (1 - Easings.EaseIn(t, EasingTypes.Cubic, 1.70158f, 0.3f)) * Mathf.Sin(stretch * t + offset);
        }
    }
    #endregion Proprties

    #region Unity methods
    void OnEnable()
    {
        if (toScroll == null)
        {
            // Expects the scrolled content to be this object's first child.
            toScroll = transform.GetChild(0).GetComponent<RectTransform>();
        }
    }

    void Update()
    {
        // Skipping only advances time and raises OnEnd; the content is not moved.
        if (isSkipping)
        {
            time = Mathf.Min(time + Time.deltaTime, timeMax);
            isSkipping = time != timeMax;

            if (!isSkipping && OnEnd != null)
            {
                OnEnd();
            }
        }
        else if (isScrolling || shaker.IsActive)
        {
            shaker.Tick(Time.deltaTime);

            if (isScrolling)
            {
                time = Mathf.Min(time + Time.deltaTime, timeMax);
                isScrolling = time != timeMax;
                // The user's ScrollRect stays disabled during the animation and afterwards too if
                // LockAtEnd was set.
                toScroll.GetComponentInParent<ScrollRect>().enabled = !isScrolling && !lockScrollAfterAnimation;

                if (!isScrolling && OnEnd != null)
                {
                    OnEnd();
                }
            }

            if (shaker.IsActive && isScrolling)
            {
                LerpScroll(toScroll, scrollToY + (shaker.IsActive ? shaker.Amplitude : 0), NormalizedTime);
            }
            else if (shaker.IsActive && !isScrolling)
            {
                // Shake alone oscillates around the y captured in Shake() with a lerp of 1, so
                // each frame eases fully onto the offset.
                LerpScroll(toScroll, initialAnchorPositionY + shaker.Amplitude, 1);
            }
            else
            {
                LerpScroll(toScroll, scrollToY, NormalizedTime);
            }
        }


        // Updated every frame, even while idle, for readers of the static value.
        NormalizedScrollPosition = GetComponentInParent<ScrollRect>().verticalNormalizedPosition;
    }
    #endregion Unity methods

    #region Public methods
    public void Shake()
    {
        // The current y becomes both the shake centre and the target so any scroll in progress
        // aims here.
        initialAnchorPositionY = toScroll.anchoredPosition.y;
        scrollToY = initialAnchorPositionY;
        shaker.Start(UnityEngine.Random.Range(0.3f, 0.4f));
    }

    public void ScrollTo(float y, float timeMax)
    {
        isSkipping = false;
        time = 0;
        this.timeMax = timeMax;

        // Always true, since isSkipping was just cleared.
        if (!isSkipping)
        {
            // Calculate the point y based on the real maximum scroll position
            // Updates the canvas to calculate wether we need to scroll and how much
            Vector2 vec = toScroll.anchoredPosition;
            float initialAnchorY = vec.y;
            vec.y = y;
            // Moves the content to the requested y and lets ScrollRect clamp it, so the stored
            // target is a reachable position.
            toScroll.anchoredPosition = vec;
            Canvas.ForceUpdateCanvases();
            // Make sure the normalized position is in range as awkward things start to happen when not doing this.
            var scrollRect = GetComponent<ScrollRect>();
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
            Canvas.ForceUpdateCanvases();
            // Get the clamped position
            y = toScroll.anchoredPosition.y;

            // Restore the pivot
            vec.y = initialAnchorY;
            // The content goes back to where it was so the animation starts from the current
            // position.
            toScroll.anchoredPosition = vec;
            // Rebuilds the canvas without impacting the normalized position
            Canvas.ForceUpdateCanvases();

            isScrolling = true;
            scrollToY = y;

            // Every new scroll clears a pending lock; callers must call LockAtEnd after ScrollTo
            // to keep it.
            LockAtEnd(false);
        }

        if (OnStart != null)
        {
            OnStart();
        }
    }

    public void LockAtEnd(bool toLock = true)
    {
        lockScrollAfterAnimation = toLock;
    }

    public void ScrollToTop(float timeMax = 0.5f)
    {
        ScrollRect sr = GetComponentInParent<ScrollRect>();

        float last = sr.verticalNormalizedPosition;
        // Temporarily forcefully set the normalized scroll position to top
        sr.verticalNormalizedPosition = 1;
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        // This can ensure the clamp is not penalized in the configurability of the ScrollTo() method
        ScrollTo(toScroll.anchoredPosition.y, timeMax);
        // Restore the scroll
        sr.verticalNormalizedPosition = last;
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        // ScrollTo already cleared the lock, so this has no further effect.
        LockAtEnd(false);
    }

    public void ScrollToBottom(float timeMax = 0.5f)
    {
        ScrollRect sr = GetComponentInParent<ScrollRect>();

        float last = sr.verticalNormalizedPosition;
        // Temporarily forcefully set the normalized scroll position to bottom
        sr.verticalNormalizedPosition = 0;
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        // This can ensure the clamp is not penalized in the configurability of the ScrollTo() method
        ScrollTo(toScroll.anchoredPosition.y, timeMax);
        // Restore the scroll
        sr.verticalNormalizedPosition = last;
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        LockAtEnd(false);
    }

    public void ScrollToNormalized(float normalizedPosition, float timeMax = 0.5f)
    {
        ScrollRect scrollRect = GetComponentInParent<ScrollRect>();

        float last = scrollRect.verticalNormalizedPosition;
        // Temporarily forcefully set the normalized scroll position to the requested one
        scrollRect.verticalNormalizedPosition = Mathf.Clamp01(normalizedPosition);
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        // This can ensure the clamp is not penalized in the configurability of the ScrollTo() method
        ScrollTo(toScroll.anchoredPosition.y, timeMax);
        // Restore the scroll
        scrollRect.verticalNormalizedPosition = last;
        // Rebuilds the canvas without impacting the normalized position
        Canvas.ForceUpdateCanvases();
        LockAtEnd(false);
    }

    public void SkipScroll(float timeMax = 0.5f)
    {
        isSkipping = true;
        time = 0;
        this.timeMax = timeMax;

        if (OnStart != null)
        {
            OnStart();
        }
    }

    public void LockScroll(bool locked)
    {
        // Never re-enables scrolling while an animation is running.
        toScroll.GetComponentInParent<ScrollRect>().enabled = !isScrolling && !locked;
    }
    #endregion Public methods

    #region Private methods
    void LerpScroll(RectTransform scrollRect, float yPosition, float lerp)
    {
        Canvas.ForceUpdateCanvases();
        // With lerp at 1 the content lands on yPosition; x is preserved from the current position.
        Vector2 vec = GameUtility.Ease(scrollRect.anchoredPosition, new Vector2(0, yPosition), lerp);
        vec.x = scrollRect.anchoredPosition.x;
        scrollRect.anchoredPosition = vec;
    }
    #endregion Private methods
}
