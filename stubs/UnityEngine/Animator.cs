// Stand-in for UnityEngine.Animator and its controller types. The authored controllers are editor assets that are
// not here, so an Animator acts as if its controller had every state and parameter the game names: it lists the
// parameters set on it (their type from the setter, defaults 0/false) and keeps the state played; playing the current
// state again goes on from where it is. A state has no clip here to give it a length, so its normalized time runs
// over one second of scaled time times speed. Disabling it or Rebind returns it to its default state, as Unity does. Clips and their events are not played. It is a MonoBehaviour here (a Behaviour in
// Unity) so the frame loop advances it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public float normalizedTime { get; internal set; }
    }

    public sealed class Animator : MonoBehaviour
    {
        const float StateLength = 1f;

        List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
        AnimatorStateInfo state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => runtimeAnimatorController != null && gameObject.activeInHierarchy;
        public float speed { get; set; } = 1f;
        public AnimatorControllerParameter[] parameters => declared.ToArray();

        public void Play(string stateName)
        {
            if (state.name != stateName)
                state = new AnimatorStateInfo { name = stateName };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

        public void SetTrigger(string name) => Declare(name, AnimatorControllerParameterType.Trigger);
        public void ResetTrigger(string name) => Declare(name, AnimatorControllerParameterType.Trigger);
        public void SetFloat(string name, float value) => Declare(name, AnimatorControllerParameterType.Float);
        public void SetInteger(string name, int value) => Declare(name, AnimatorControllerParameterType.Int);
        public void SetBool(string name, bool value) => Declare(name, AnimatorControllerParameterType.Bool);

        // Nothing reads a parameter's value back (no clip plays), so only the parameter is kept.
        void Declare(string name, AnimatorControllerParameterType type)
        {
            if (declared.All(p => p.name != name))
                declared.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        /// <summary>Back to the default state.</summary>
        public void Rebind() => state = default(AnimatorStateInfo);

        // A copy (Instantiate) gets its own parameter list.
        void Awake() => declared = new List<AnimatorControllerParameter>(declared);

        void OnDisable() => Rebind();

        void Update() => state.normalizedTime += Time.deltaTime * speed / StateLength;
    }
}
