// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey: colour keys and alpha keys over
// 0..1, evaluated by blending linearly between neighbouring keys (held flat before the first and after the last).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        // A new gradient is opaque white.
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = ColorEn(time);
            c.a = AlfaEn(time);
            return c;
        }

        Color ColorEn(float time)
        {
            var k = m_ColorKeys;
            if (time <= k[0].time)
                return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float t = (time - k[i - 1].time) / (k[i].time - k[i - 1].time);
                    return Color.Lerp(k[i - 1].color, k[i].color, t);
                }
            }
            return k[k.Length - 1].color;
        }

        float AlfaEn(float time)
        {
            var k = m_AlphaKeys;
            if (time <= k[0].time)
                return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float t = (time - k[i - 1].time) / (k[i].time - k[i - 1].time);
                    return Mathf.LerpUnclamped(k[i - 1].alpha, k[i].alpha, t);
                }
            }
            return k[k.Length - 1].alpha;
        }
    }
}
