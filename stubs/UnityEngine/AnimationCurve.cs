// Stand-in for the Unity engine's AnimationCurve and Keyframe: cubic Hermite interpolation between keys by their tangents, clamped outside them.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0, 0) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length { get { return keys.Length; } }

        public float Evaluate(float t)
        {
            if (keys.Length == 0)
                return 0;
            // Always clamps to the first and last key values, while Unity clamps only under its
            // default wrap modes, which this stub does not have.
            if (t <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time)
                    continue;
                float d = b.time - a.time, s = (t - a.time) / d, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent
                    + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * d * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
