// Stand-in for Spine's Spine.Unity.SkeletonAnimator: a skeleton driven by a Mecanim Animator; only looked up here.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : MonoBehaviour
    {
    }
}
