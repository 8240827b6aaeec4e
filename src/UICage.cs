/*
 * Animates a battle cage on the game's tick events instead of Unity's frame update. PlayAnimation
 * restarts a half-second clock, and each GameTick advances it. When CaughtAgain is set, the tick
 * bounces the monster image up from three-quarter size; otherwise it grows the railing up from
 * zero height. OnAnimationEnd is invoked once the clock reaches its end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cage the monster is in during battle. Has the option of playing an animation. 
/// </summary>
public class UICage : MonoBehaviour
{
    public delegate void AnimationDelegate();

	private const float animDuration = .5f;

	/// <summary>
	/// Starting scale for the railing: full width and depth but zero height, so the railing grows
	/// upward into place.
	/// </summary>
	private static readonly Vector3 start = new Vector3(1, 0, 1);
    public AnimationDelegate OnAnimationEnd;

    public bool CaughtAgain { get; set; }

	private bool initialized;
	private bool animated;

	private float animTime;
    private bool glow;

    public bool Glow
    {
        get { return glow; }
        // Shows child 0 and swaps the railing's own Image for the next Image found under it (index
        // 1, inactive ones included). Railing must already have been set by Awake.
        set
        {
            glow = value;

            transform.GetChild(0).gameObject.SetActive(value);
            Railing.GetComponent<Image>().enabled = !value;
            Railing.GetComponentsInChildren<Image>(true)[1].enabled = value;
        }
    }

    public Image MonsterSilouette { get; private set; }
    public Image Monster { get; private set; }
    public GameObject Railing { get; private set; }

    private void Awake ()
	{
        // The guard stops the lookups and event subscriptions from running twice. The children
        // must be ordered silhouette, monster, railing at indices 1 to 3.
        if (!initialized)
		{
            MonsterSilouette = transform.GetChild(1).GetComponent<Image>();
            Monster = transform.GetChild(2).GetComponent<Image>();
            Railing = transform.GetChild(3).gameObject;

			// The animation advances on both game ticks and bullet ticks.
			GameController.Instance.OnGameTick += GameTick;
			GameController.Instance.OnBulletTick += GameTick;

			initialized = true;
		}
	}

	private void GameTick (float deltaTime)
	{
		if (animated)
		{
			animTime += deltaTime;

			// Clamping makes the last frame land exactly on t = 1. With deltaTime 0.2, three ticks
			// reach 0.6, which is cut to 0.5. OnAnimationEnd runs before that final scale is
			// applied in the same tick.
			if (animTime >= animDuration)
			{
				animTime = animDuration;
				animated = false;

                if(OnAnimationEnd != null)
                {
                    OnAnimationEnd();
                }
			}

			if (CaughtAgain)
			{
                // Elastic ease-out from 0.75 to full scale.
                Monster.transform.localScale = GameUtility.Ease(
                    Vector3.one * 0.75f, 
                    Vector3.one, 
                    Easings.EaseOut(
                        animTime / animDuration, 
                        EasingTypes.Elastic, 
                        1.70158f, 
                        0.3f));
			}
			else
			{
				// Quadratic ease-in from the flat start vector to full scale, so the railing
				// starts slowly and then speeds up.
				Railing.transform.localScale = GameUtility.Ease(start, Vector3.one,
					Easings.EaseIn(animTime / animDuration, 
                        EasingTypes.Quadratic, 
                        1.70158f, 
                        0.3f));
			}
		}
	}

	public void PlayAnimation ()
	{
		// Resetting the clock lets a running animation restart from its beginning.
		animTime = 0f;
		animated = true;
	}
}
