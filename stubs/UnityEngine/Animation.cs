// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// legacy Animation / AnimationState / AnimationClip - states that play, fade and advance with time.
//
// End-of-clip rule: a state advances by deltaTime * speed each frame while enabled. A looping state keeps going and
// its time keeps growing (normalizedTime > 1, as legacy Unity). A one-shot state that reaches its length stops:
// enabled = false, time = 0, IsPlaying false - which is how the game notices an action is over.
// Every state gets a blank placeholder clip at 30 fps (missing art), looping or one-shot by its name: the game's
// cyclic animations (walk, run, idle, idlemove, idlewithnet, talking, sneakupwithnet, runonspot, taichi, hips,
// argument, Flapping, Flying, Landed, "Take 001") loop with a 1 s cycle (the walk/run footstep code reads frames
// 0-29); every other name (the actions: dig, pullweed, swingnet, fillhole, opendoor, bed, opencupboard, kick, idle2,
// taichionce...) plays once over 3 s (90 frames), because the game waits for frames up to 80 (opendoor) before it
// moves on.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        private static readonly HashSet<string> cyclicNames = new HashSet<string>
        {
            "walk", "run", "idle", "idlemove", "idlewithnet", "talking", "sneakupwithnet", "runonspot", "taichi", "hips",
            "argument", "flapping", "flying", "landed", "take 001"
        };

        public float frameRate { get; set; } = 30f;
        public float length { get; set; } = 1f;
        internal bool looping;

        internal static AnimationClip Placeholder(string name)
        {
            bool cyclic = cyclicNames.Contains(name.ToLowerInvariant());
            return new AnimationClip { name = name, frameRate = 30f, length = cyclic ? 1f : 3f, looping = cyclic };
        }
    }

    public sealed class AnimationState
    {
        private float targetWeight;
        private float fadeSpeed;
        private bool stopWhenFaded;

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length => clip.length;

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Start(float fromWeight)
        {
            if (!enabled) time = 0f;
            enabled = true;
            weight = fromWeight;
            fadeSpeed = 0f;
            stopWhenFaded = false;
        }

        internal void StopNow()
        {
            enabled = false;
            time = 0f;
            weight = 0f;
            fadeSpeed = 0f;
            stopWhenFaded = false;
        }

        internal void FadeTo(float target, float fadeLength, bool stop)
        {
            targetWeight = target;
            fadeSpeed = fadeLength > 0f ? 1f / fadeLength : float.PositiveInfinity;
            stopWhenFaded = stop;
        }

        internal void Advance(float dt)
        {
            if (!enabled) return;
            if (fadeSpeed > 0f)
            {
                weight = Mathf.MoveTowards(weight, targetWeight, fadeSpeed * dt);
                if (weight == targetWeight)
                {
                    fadeSpeed = 0f;
                    if (stopWhenFaded && weight <= 0f)
                    {
                        StopNow();
                        return;
                    }
                }
            }
            time += dt * speed;
            if (!clip.looping && (time >= length || time < 0f)) StopNow();
        }

        internal AnimationState Copy()
        {
            return new AnimationState(clip)
            {
                enabled = enabled, time = time, speed = speed, weight = weight,
                targetWeight = targetWeight, fadeSpeed = fadeSpeed, stopWhenFaded = stopWhenFaded
            };
        }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out var s))
                {
                    s = new AnimationState(AnimationClip.Placeholder(name));
                    states[name] = s;
                    EngineLoop.Animating(this);
                }
                return s;
            }
        }

        public bool isPlaying => states.Values.Any(s => s.enabled);

        public bool IsPlaying(string name) => states.TryGetValue(name, out var s) && s.enabled;

        // Other states stop at once; a state already playing isn't rewound (as Unity).
        public bool Play(string animation)
        {
            var target = this[animation];
            foreach (var s in states.Values)
                if (s != target && s.enabled) s.StopNow();
            target.Start(1f);
            return true;
        }

        // The target fades in from weight 0 (not rewound if playing); the others fade out and stop.
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            var target = this[animation];
            foreach (var s in states.Values)
                if (s != target && s.enabled) s.FadeTo(0f, fadeLength, true);
            if (!target.enabled) target.Start(0f);
            target.FadeTo(1f, fadeLength, false);
        }

        // Fades the state towards targetWeight, starting it if needed; the others are left alone.
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            var target = this[animation];
            if (!target.enabled) target.Start(0f);
            target.FadeTo(targetWeight, fadeLength, false);
        }

        public void Stop(string name)
        {
            if (states.TryGetValue(name, out var s)) s.StopNow();
        }

        internal void Advance(float dt)
        {
            foreach (var s in states.Values.ToList()) s.Advance(dt);
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            foreach (var p in ((Animation)src).states) states[p.Key] = p.Value.Copy();
            if (states.Count > 0) EngineLoop.Animating(this);
        }
    }
}
