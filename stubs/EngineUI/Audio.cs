// Stand-in for the Unity engine's AudioSource and AudioClip (not the real engine): nothing is heard; what
// plays is printed and shown.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A blank asset, as the engine makes for a field the missing scene (or bundle) would have set.
        protected AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        [SerializeField, HideInInspector] AudioClip m_Clip;
        [NonSerialized] State state;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        // Plays the clip from its start (a blank clip never ends by itself).
        public void Play()
        {
            if (m_Clip == null) return;
            state = State.Playing;
            Debug.Log("audio: play " + m_Clip.name);
        }

        public void Pause()
        {
            if (state == State.Playing) state = State.Paused;
        }

        public void Stop() => state = State.Stopped;

        internal override string Describe() =>
            m_Clip == null ? null : "[audio " + m_Clip.name + " " + state.ToString().ToLowerInvariant() + "]";
    }
}
