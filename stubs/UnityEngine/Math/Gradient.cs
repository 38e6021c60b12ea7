// Stand-in for UnityEngine.Gradient: color and alpha keys blended linearly by time.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public array fields, so changing an element alters the gradient at once;
        /// Unity's colorKeys and alphaKeys properties return copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                var k = (GradientColorKey[])colorKeys.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                if (time <= k[0].time) c = k[0].color;
                else if (time >= k[k.Length - 1].time) c = k[k.Length - 1].color;
                else
                {
                    int i = 0;
                    while (k[i + 1].time < time) i++;
                    float span = k[i + 1].time - k[i].time;
                    c = Color.LerpUnclamped(k[i].color, k[i + 1].color, span > 0f ? (time - k[i].time) / span : 1f);
                }
            }
            float a = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                var k = (GradientAlphaKey[])alphaKeys.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                if (time <= k[0].time) a = k[0].alpha;
                else if (time >= k[k.Length - 1].time) a = k[k.Length - 1].alpha;
                else
                {
                    int i = 0;
                    while (k[i + 1].time < time) i++;
                    float span = k[i + 1].time - k[i].time;
                    a = Mathf.LerpUnclamped(k[i].alpha, k[i + 1].alpha, span > 0f ? (time - k[i].time) / span : 1f);
                }
            }
            c.a = a;
            return c;
        }
    }
}
