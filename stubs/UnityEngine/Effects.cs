// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// ParticleSystem (the Unity 5.3-5.4 shortcut properties) - plain state, a particle count that Emit adds to.
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(Renderer))]	// as Unity's, which always comes with its renderer
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private int count;

        public float emissionRate { get; set; } = 10f;
        public bool loop { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;

        public bool isPlaying => playing;
        public int particleCount => count;

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
            count = 0;
        }

        public void Emit(int n)
        {
            count = Mathf.Min(maxParticles, count + Mathf.Max(0, n));
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var p = (ParticleSystem)src;
            emissionRate = p.emissionRate;
            loop = p.loop;
            maxParticles = p.maxParticles;
            startLifetime = p.startLifetime;
            startSpeed = p.startSpeed;
            playing = p.playing;
        }
    }
}
