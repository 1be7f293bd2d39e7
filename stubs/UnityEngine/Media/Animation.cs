// Stand-in for the Unity engine's legacy animation, headless: AnimationClip is a name and a length
// (no curves: nothing is animated), Animation keeps one AnimationState per clip whose time advances with
// the frames while it plays and stops at the clip's end (wrap mode Once). Sample applies nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private bool m_Legacy = true;

        public AnimationClip() { }

        /// <summary>Stand-in only: a clip with a name and a length in seconds, for scenes and tests.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;

        public bool legacy { get => m_Legacy; set => m_Legacy = value; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; }

        public string name { get; set; }

        public float time { get; set; }

        public float speed { get; set; } = 1f;

        public bool enabled { get; set; }

        public float length => clip.length;

        public float normalizedTime
        {
            get => length > 0 ? time / length : 0f;
            set => time = value * length;
        }
    }

    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        private readonly List<AnimationState> _states = new List<AnimationState>();

        /// <summary>The default clip; it is also playable by its name (each clip set here keeps a state).</summary>
        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }

        public bool isPlaying => States.Any(s => s.enabled);

        public AnimationState this[string name] => States.FirstOrDefault(s => s.name == name);

        private List<AnimationState> States
        {
            get
            {
                if (m_Animation != null && _states.All(s => s.clip != m_Animation)) _states.Add(new AnimationState(m_Animation, m_Animation.name));
                return _states;
            }
        }

        public bool Play() => m_Animation != null && Play(m_Animation.name);

        /// <summary>Plays the named state from its current time and stops the others.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in States.Where(s => s != state)) Stop(s);
            state.enabled = true;
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (var s in States) Stop(s);
        }

        private static void Stop(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
        }

        /// <summary>Applies the states at their current times (clips have no curves here: nothing changes).</summary>
        public void Sample() { }

        private void Update()
        {
            foreach (var s in States.Where(s => s.enabled))
            {
                s.time += Time.deltaTime * s.speed;
                if (s.time >= s.length) Stop(s);
            }
        }
    }
}
