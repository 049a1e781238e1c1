// Stand-in for Unity's Animator: keeps the current state and the time spent in it, and its bools,
// triggers, floats and ints. A state runs for its clip's length (the clip of the same name in the
// controller, else one second) and then returns to the controller's first clip, the default state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;

        public AnimationClip() { }

        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public float length;

        public bool IsName(string name) { return state == name || (state != null && state.EndsWith("." + name)); }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [SerializeField] string state;
        float stateTime;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        string DefaultState
        {
            get
            {
                AnimationClip first = runtimeAnimatorController?.animationClips.FirstOrDefault();
                return first != null ? first.name : null;
            }
        }

        float Length(string name)
        {
            AnimationClip clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == name);
            return clip != null && clip.length > 0 ? clip.length : 1f;
        }

        public string CurrentState { get { return state ?? DefaultState; } }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }

        /// <summary>
        /// A trigger here stays true until ResetTrigger, unlike Unity, which clears it once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        public void ResetTrigger(string name) { parameters[name] = false; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public IEnumerable<KeyValuePair<string, object>> Parameters { get { return parameters; } }

        /// <summary>
        /// The layer is ignored here, and the Animator keeps one state for all layers, unlike
        /// Unity, where each layer has its own.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            state = stateName;
            stateTime = fixedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s = CurrentState;
            float length = Length(s);
            return new AnimatorStateInfo { state = s, length = length, normalizedTime = stateTime / length };
        }

        internal override void EngineUpdate()
        {
            stateTime += Time.deltaTime;
            string s = CurrentState;
            if (s != null && s != DefaultState && DefaultState != null && stateTime >= Length(s))
            {
                state = DefaultState;
                stateTime = 0f;
            }
        }
    }
}
