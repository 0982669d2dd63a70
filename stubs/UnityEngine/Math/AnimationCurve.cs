// Stand-in for UnityEngine.AnimationCurve and Keyframe (evaluated linearly between keys).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        // Without keys the curve is the line from (0, 0) to (1, 1).
        public AnimationCurve()
        {
            // Unity's parameterless constructor makes a curve with no keys, which evaluates to 0,
            // but this stub gives it two keys.
            keys = new[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) };
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe p = keys[i - 1];
                    Keyframe q = keys[i];
                    float span = q.time - p.time;
                    return span > 0f ? p.value + (q.value - p.value) * (time - p.time) / span : q.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
