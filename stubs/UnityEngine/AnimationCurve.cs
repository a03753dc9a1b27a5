// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: keys with tangents, evaluated by Hermite interpolation.
// Serialized as {"m_Curve":[{"m_Time":0,"m_Value":0,"m_InTangent":0,"m_OutTangent":0}, ...]}, keys sorted by time.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Keyframe also has in and out weights and a weighted mode, and with none here
    /// Evaluate treats every segment as unweighted Hermite.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// No wrap mode can be set, so times outside the keys always clamp, while Unity's curve can
        /// also loop or ping-pong.
        /// </summary>
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = (Keyframe[])keys.Clone();
            Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve()
        {
        }

        // Outside the keys the curve holds the first or last value (Unity's default clamp).
        public float Evaluate(float time)
        {
            Keyframe[] keys = m_Curve;
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int last = keys.Length - 1;
            if (time >= keys[last].time)
            {
                return keys[last].value;
            }
            int i = 0;
            while (time >= keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = keys[i];
            Keyframe k1 = keys[i + 1];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value
                + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value
                + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
