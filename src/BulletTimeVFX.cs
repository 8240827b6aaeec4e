/*
 * Fades a vignette Image in when bullet time starts and out when it ends. Both game events call
 * Fade, which sets a direction. The game and bullet tick events then advance fadeTime in that
 * direction and map it to the image's color. Ticks have no effect until Initialize has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletTimeVFX : MonoBehaviour, IInitializable
{
    private const float fadeDuration = 0.25f;

    private int fadeDirection;
    private Image vigniette;
    private float fadeTime;

    public bool IsInitialized { get; set; }

    private void OnEnable()
    {
        // Stops any fade in progress on re-enable; fadeTime itself is kept.
        fadeDirection = 0;
    }

    public void Initialize()
    {
        if (!IsInitialized)
        {
            vigniette = GetComponent<Image>();
            GameController.Instance.OnBulletTimeStart += Fade;
            GameController.Instance.OnBulletTimeEnd += Fade;
            GameController.Instance.OnGameTick += Tick;
            GameController.Instance.OnBulletTick += Tick;

            vigniette.color = Colors.Transparent;
            IsInitialized = true;
        }
    }

    private void Tick(float deltaTime)
    {
        if (IsInitialized)
        {
            // fadeTime moves toward 0 or fadeDuration and is clamped there, where the direction
            // resets to 0.
            fadeTime += deltaTime*fadeDirection;

            if (fadeDirection != 0)
            {
                if (fadeDirection > 0)
                {
                    if (fadeTime >= fadeDuration)
                    {
                        fadeTime = fadeDuration;
                        fadeDirection = 0;
                    }
                }
                else
                {
                    if (fadeTime <= 0f)
                    {
                        fadeTime = 0;
                        fadeDirection = 0;
                    }
                }
            }

            // Example: a fadeTime of 0.125 gives 0.5, halfway from transparent to white.
            vigniette.color = Color.Lerp(Colors.Transparent, Color.white, Mathf.Clamp01(fadeTime/fadeDuration));
        }
    }

    private void Fade(float timeScale)
    {
        // Any time scale other than exactly 1 fades in; a time scale of 1 fades out.
        fadeDirection = timeScale != 1f ? 1 : -1;
    }
}
