using UnityEngine;

namespace CraftClicker.Upgrade
{
    /// <summary>
    /// Full-screen fade that closes a reset; its animator does the fading.
    /// </summary>
    public class UIOverlayResetFade : MonoBehaviour
    {
        public static UIOverlayResetFade Instance;

        public Animator animator;

        private void Awake()
        {
            Instance = this;
        }

        public void FadeIn()
        {
            animator.SetTrigger("FadeIn");
        }
    }
}
