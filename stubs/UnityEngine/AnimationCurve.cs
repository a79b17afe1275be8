// Stand-in for outside code: UnityEngine.AnimationCurve and Keyframe of the Unity engine. A curve is a list
// of keys evaluated as cubic Hermite segments with the keys' tangents, clamped before the first key and
// after the last one.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keyArray;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys)
        {
            keyArray = (Keyframe[])keys.Clone();
        }

        /// <summary>A copy of the keys, as the engine gives.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])keyArray.Clone(); }
            set { keyArray = (Keyframe[])value.Clone(); }
        }

        /// <summary>A straight line between the two keys: both tangents are the line's slope.</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>An S-curve between the two keys: flat tangents at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keyArray.Length == 0) return 0f;
            if (time <= keyArray[0].time) return keyArray[0].value;
            Keyframe last = keyArray[keyArray.Length - 1];
            if (time >= last.time) return last.value;
            int i = 0;
            while (time > keyArray[i + 1].time) i++;
            Keyframe a = keyArray[i], b = keyArray[i + 1];
            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
