// Stand-in of the Unity engine: UnityEngine.Gradient (math computed for real).
using System;

namespace UnityEngine
{
    // Colour keys and alpha keys, each blended linearly between neighbouring keys; before the
    // first key and after the last one the key's own value holds. A new gradient is opaque white.
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        public Gradient()
        {
            SetKeys(
                new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        }

        // Copies, sorted by time.
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                GradientColorKey[] copy = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = copy;
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                GradientAlphaKey[] copy = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = copy;
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Every segment blends linearly in this stub, whereas Unity's Gradient also has a mode
        /// setting, such as Fixed, that changes how keys blend.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time)
                {
                    c = m_ColorKeys[0].color;
                }
                else if (time >= m_ColorKeys[n - 1].time)
                {
                    c = m_ColorKeys[n - 1].color;
                }
                else
                {
                    int i = 0;
                    while (i < n - 2 && time >= m_ColorKeys[i + 1].time)
                        i++;
                    GradientColorKey k0 = m_ColorKeys[i];
                    GradientColorKey k1 = m_ColorKeys[i + 1];
                    float dt = k1.time - k0.time;
                    c = dt > 0f ? Color.Lerp(k0.color, k1.color, (time - k0.time) / dt) : k1.color;
                }
            }

            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                if (time <= m_AlphaKeys[0].time)
                {
                    alpha = m_AlphaKeys[0].alpha;
                }
                else if (time >= m_AlphaKeys[m - 1].time)
                {
                    alpha = m_AlphaKeys[m - 1].alpha;
                }
                else
                {
                    int i = 0;
                    while (i < m - 2 && time >= m_AlphaKeys[i + 1].time)
                        i++;
                    GradientAlphaKey k0 = m_AlphaKeys[i];
                    GradientAlphaKey k1 = m_AlphaKeys[i + 1];
                    float dt = k1.time - k0.time;
                    alpha = dt > 0f ? Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / dt) : k1.alpha;
                }
            }

            c.a = alpha;
            return c;
        }
    }
}
