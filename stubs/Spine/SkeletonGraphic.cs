// Stand-in for Spine's Spine.Unity.SkeletonGraphic: a UI skeleton whose AnimationState advances each frame
// by Time.deltaTime * timeScale unless frozen. Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public bool freeze;
        public float timeScale = 1f;

        public AnimationState AnimationState { get; private set; }

        /// <summary>Builds the AnimationState; keeps an existing one unless overwrite.</summary>
        public void Initialize(bool overwrite)
        {
            if (AnimationState == null || overwrite)
                AnimationState = new AnimationState();
        }

        // A fresh state for each instance, as Unity does not copy it on Instantiate.
        void Awake()
        {
            Initialize(true);
        }

        void Update()
        {
            if (!freeze)
                AnimationState.Update(Time.deltaTime * timeScale);
        }
    }
}
