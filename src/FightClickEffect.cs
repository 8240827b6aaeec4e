/*
 * Plays a one-shot explosion animation and sound when it starts, then destroys its own object when
 * the animation-end callback runs.
 */
using UnityEngine;

public class FightClickEffect : MonoBehaviour {

    public Animator Animator;

    // Use this for initialization
    void Start ()
    {
        Animator.SetTrigger("Explode");

        AudioController.Instance.PlayAudioClip("fightClickEffect");
    }
	
    public void OnAnimationEnd()
    {
        Destroy(gameObject);
    }
}
