// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode: a curve of keys (time, value, tangents),
// evaluated by cubic Hermite interpolation between keys and wrapped before the first and after the last key
// as its pre/postWrapMode says (Clamp, Loop, PingPong).
using System;

namespace UnityEngine
{
    /// <summary>
    /// This WrapMode has only Clamp, Loop and PingPong, with Unity's values; Unity also has Once,
    /// Default and ClampForever. Curves here wrap by Loop or PingPong, and any other mode clamps.
    /// </summary>
    public enum WrapMode
    {
        Clamp = 1,
        Loop = 2,
        PingPong = 4
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;
        [SerializeField] float m_InWeight;
        [SerializeField] float m_OutWeight;

        // Flat tangents.
        public Keyframe(float time, float value) : this(time, value, 0f, 0f, 0f, 0f)
        {
        }

        // The weights are kept; like Unity's unweighted keys, evaluation does not use them.
        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_InWeight = inWeight;
            m_OutWeight = outWeight;
        }

        public float time
        {
            get => m_Time;
            set => m_Time = value;
        }

        /// <summary>
        /// Unity exposes value and both tangents as public read-write properties; here they are
        /// internal and read-only.
        /// </summary>
        internal float Valor => m_Value;
        internal float TangenteEntrada => m_InTangent;
        internal float TangenteSalida => m_OutTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve = new Keyframe[0];
        [SerializeField] WrapMode m_PreInfinity = WrapMode.Clamp;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.Clamp;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A flat curve from timeStart to timeEnd.
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }

        // A copy of the keys, in time order; setting sorts them.
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                var copia = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copia, (a, b) => a.time.CompareTo(b.time));
                m_Curve = copia;
            }
        }

        public WrapMode preWrapMode
        {
            get => m_PreInfinity;
            set => m_PreInfinity = value;
        }

        public WrapMode postWrapMode
        {
            get => m_PostInfinity;
            set => m_PostInfinity = value;
        }

        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k.Length == 0)
                return 0f;
            if (k.Length == 1)
                return k[0].Valor;

            float inicio = k[0].time;
            float fin = k[k.Length - 1].time;
            float largo = fin - inicio;
            if (time < inicio)
                time = Envolver(time, inicio, largo, m_PreInfinity);
            else if (time > fin)
                time = Envolver(time, inicio, largo, m_PostInfinity);

            if (time <= inicio)
                return k[0].Valor;
            if (time >= fin)
                return k[k.Length - 1].Valor;

            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time)
                i++;
            return Hermite(k[i], k[i + 1], time);
        }

        static float Envolver(float time, float inicio, float largo, WrapMode modo)
        {
            if (largo <= 0f)
                return inicio;
            switch (modo)
            {
                case WrapMode.Loop:
                    return inicio + Mathf.Repeat(time - inicio, largo);
                case WrapMode.PingPong:
                    return inicio + Mathf.PingPong(time - inicio, largo);
                default:
                    return time < inicio ? inicio : inicio + largo;
            }
        }

        // Cubic Hermite between two keys; an infinite tangent makes a step (holds the first key's value).
        static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f)
                return b.Valor;
            if (float.IsInfinity(a.TangenteSalida) || float.IsInfinity(b.TangenteEntrada))
                return a.Valor;
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float m0 = a.TangenteSalida * dt;
            float m1 = b.TangenteEntrada * dt;
            return (2f * s3 - 3f * s2 + 1f) * a.Valor
                + (s3 - 2f * s2 + s) * m0
                + (-2f * s3 + 3f * s2) * b.Valor
                + (s3 - s2) * m1;
        }
    }
}
