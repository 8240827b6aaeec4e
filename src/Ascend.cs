/*
 * Floats a UI Text upward while fading it out, and destroys its GameObject when Lifetime runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ascend : MonoBehaviour
{
    private float maxTime;
    private float remainingTime = -1;

    private static readonly Color alpha = new Color(1, 1, 1, 0);
    private static readonly Vector2 Speed = new Vector2(0, 8f);

    public float Lifetime
    {
        get
        {
            return remainingTime;
        }

        set
        {
            // The first assignment, made while the -1 sentinel is still held, fixes maxTime. Later
            // assignments, including the decrement in Update, change only the remaining time.
            if (remainingTime == -1) maxTime = value;
            remainingTime = value;
        }
    }

    void Update()
    {
        Lifetime -= Time.deltaTime;
        if (Lifetime <= 0) Destroy(gameObject);

        ((RectTransform)transform).anchoredPosition += GameUtility.Ease(
            Speed, 
            Vector2.zero, /*any value because instance value is 
                            overridden anyway with coefficient this time.*/
            1f - (remainingTime / maxTime));
        
        // Progress runs from 0 to 1. With Lifetime 2, after 0.5 s progress is 0.25 and alpha is
        // 0.75.
        GetComponent<Text>().color = Color.Lerp(new Color(1, 1, 1, 1), alpha, 1f - (remainingTime / maxTime));
    }
}
