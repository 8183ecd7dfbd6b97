// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// AudioClip and AudioSource - nothing is heard; a source "plays" for its clip's length.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }

        // Playing from its start (after any delay) until the clip's length has passed, or for ever when looping.
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (loop) return true;
                float p = Mathf.Abs(pitch) > 1e-6f ? Mathf.Abs(pitch) : 1e-6f;
                return Time.time < startTime + clip.length / p;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = clip != null;
            startTime = Time.time + Mathf.Max(0f, delay);
        }

        public void Stop()
        {
            playing = false;
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var a = (AudioSource)src;
            clip = a.clip;
            volume = a.volume;
            pitch = a.pitch;
            loop = a.loop;
            mute = a.mute;
            bypassEffects = a.bypassEffects;
            bypassListenerEffects = a.bypassListenerEffects;
        }
    }
}
