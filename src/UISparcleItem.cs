/*
 * Animates one UI item in three timed phases: it grows while moving from Info.RealSource to
 * Info.Source, eases to Info.Destination, then shrinks toward Info.RealDestination and destroys
 * itself. Each phase resets time and picks a new random timeMax. OnReachedDestination fires when
 * the move phase ends, and Info.Trigger gets OnSparcleItemEnd when the item finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISparcleItem : UIItem
{
    const float scaleTime = 0.3f;

    private enum States { ScaleUp, Move, ScaleDown }
    public delegate void SparcleEvent(UISparcleItem item);
    public SparcleEvent OnReachedDestination;

    float time;
    float timeMax;
    States state;

    #region Properties
    /// <summary>
    /// Must be set before the first Update, which reads its positions every frame.
    /// </summary>
    public UISparcles.SparcleInfo Info { get; set; }
    public float Overlap { get; set; }

    /// <summary>
    /// Clamped so that a frame overshooting timeMax still lands exactly on the phase's end point.
    /// </summary>
    float NormalizedLifetime { get { return Mathf.Clamp01(time / timeMax); } }

    public Image Icon { get { return GetComponentInChildren<Image>(); } }
    #endregion Properties

    #region Unity methods
    void Awake()
    {
        time = 0;
        // The first phase lasts 0.3 to 0.6 seconds.
        timeMax = scaleTime * UnityEngine.Random.Range(1f, 2f);

        state = States.ScaleUp;
    }

    void Update()
    {
        time += Time.deltaTime;

        switch (state)
        {
            case States.ScaleUp:
                Scale = GameUtility.Ease(Vector3.zero, Vector3.one, Easings.EaseIn(NormalizedLifetime, EasingTypes.Sine, 1.70158f, scaleTime));
                Position = GameUtility.Ease(Info.RealSource, Info.Source, Easings.EaseIn(NormalizedLifetime, EasingTypes.Sine, 1.70158f, scaleTime));

                if (NormalizedLifetime >= 1)
                {
                    time = 0;
                    // The move phase lasts 0.54 to 0.72 seconds.
                    timeMax = UnityEngine.Random.Range(0.6f, 0.8f) * 0.9f;

                    state = States.Move;
                }
                break;
            case States.Move:
                Position = GameUtility.Ease(Info.Source, Info.Destination, Easings.EaseInOut(NormalizedLifetime, EasingTypes.Back, Overlap, scaleTime));

                if (NormalizedLifetime >= 1)
                {
                    time = 0;
                    // The shrink phase lasts 0.15 to 0.225 seconds, and listeners are told of the
                    // arrival before it starts.
                    timeMax = 0.15f * UnityEngine.Random.Range(1f, 1.5f);

                    state = States.ScaleDown;

                    if (OnReachedDestination != null)
                    {
                        OnReachedDestination(this);
                    }
                }
                break;
            case States.ScaleDown:
                Scale = GameUtility.Ease(Vector3.one, Vector3.zero, Easings.EaseIn(NormalizedLifetime, EasingTypes.Sine, 1.70158f, scaleTime));
                Position = GameUtility.Ease(Info.Destination, Info.RealDestination, Easings.EaseOut(NormalizedLifetime, EasingTypes.Sine, 1.70158f, scaleTime));

                if (NormalizedLifetime >= 1)
                {
                    if (Info.Trigger != null)
                    {
                        Info.Trigger.SendMessage("OnSparcleItemEnd", this);
                    }
                    Object.Destroy(gameObject);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Disabling the item destroys it at once, so no OnSparcleItemEnd message is sent in that case.
    /// </summary>
    void OnDisable()
    {
        Object.Destroy(gameObject);
    }
    #endregion Unity methods
}
