/*
 * Shows progress by resizing its RectTransform width from zero up to the width it had at Awake.
 */
using UnityEngine;
/// <summary>
/// This class handles stuff like filling images.
/// </summary>
public class TutorialQuestFillBar : MonoBehaviour
{
    #region Attributes
    private const float DefaultWidth = 180;
    #endregion
    #region Properties
    private Vector2 defaultSize;
    #endregion
    public void Awake()
    {
        defaultSize = ((RectTransform)transform).sizeDelta;
        ((RectTransform)transform).sizeDelta = new Vector2(0, defaultSize.y);
    }
    public void SetProgress(float progress)
    {
        // Progress is clamped to 0..1, so with an Awake width of 200, a progress of 0.4 gives 80
        // and 1.5 gives 200.
        progress = Mathf.Clamp01(progress);
        ((RectTransform)transform).sizeDelta = new Vector2(defaultSize.x * progress, defaultSize.y);
    }
}
