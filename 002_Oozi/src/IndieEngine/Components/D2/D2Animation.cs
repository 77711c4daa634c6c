using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// Keyframe animation of one target element, played through its component's animation sets
    /// and advanced by the component's Update. Values are interpolated linearly between keys and
    /// the last value stays on the target when the animation ends.
    /// </summary>
    public class D2Animation
    {
        List<D2Key> keys = new List<D2Key>();
        float time;
        float firstValue;

        public D2Element Target { get; set; }

        /// <summary>When set, the first key starts from the target's value at the time of playing.</summary>
        public bool FirstKeyIsCurrentValue { get; set; }

        internal bool IsPlaying { get; private set; }

        public D2Animation()
        {
            FirstKeyIsCurrentValue = true;
        }

        /// <summary>Creates the animation and adds it to the owner's set.</summary>
        public D2Animation(D2Component owner, string set, D2Element target)
            : this()
        {
            Target = target;
            owner.AddAnimationToSet(this, set);
        }

        public void AddKey(D2Key key)
        {
            int i = keys.Count;
            while (i > 0 && keys[i - 1].Time > key.Time)
                i--;
            keys.Insert(i, key);
        }

        internal void Play()
        {
            IsPlaying = Target != null && keys.Count > 0;
            if (!IsPlaying)
                return;
            time = 0;
            firstValue = FirstKeyIsCurrentValue ? Target.AlphaModifier / 255f : keys[0].Value;
            Apply();
        }

        internal void Stop()
        {
            IsPlaying = false;
        }

        internal void Update(TimeSpan timeSpan)
        {
            if (!IsPlaying)
                return;
            time += (float)timeSpan.TotalSeconds;
            Apply();
            if (time >= keys[keys.Count - 1].Time)
                IsPlaying = false;
        }

        void Apply()
        {
            int next = 0;
            while (next < keys.Count && keys[next].Time <= time)
                next++;
            float value;
            if (next == 0)
                value = firstValue;
            else if (next == keys.Count)
                value = keys.Count == 1 ? firstValue : keys[next - 1].Value;
            else
            {
                float from = next == 1 ? firstValue : keys[next - 1].Value;
                float amount = (time - keys[next - 1].Time) / (keys[next].Time - keys[next - 1].Time);
                value = MathHelper.Lerp(from, keys[next].Value, amount);
            }
            // ALPHA is the only key type.
            Target.AlphaModifier = (byte)Math.Round(MathHelper.Clamp(value, 0, 1) * 255);
        }
    }
}
