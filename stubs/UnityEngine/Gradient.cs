// Stand-in for Unity's Gradient: colour and alpha keys over [0, 1], blended or fixed.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] private GradientMode m_Mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set { m_ColorKeys = (GradientColorKey[])value.Clone(); Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Sample(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => m_ColorKeys[i].color, time, Color.white);
            c.a = Sample(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time, Color.white).a;
            return c;
        }

        private Color Sample(int count, Func<int, float> timeOf, Func<int, Color> colorOf, float time, Color fallback)
        {
            if (count == 0) return fallback;
            if (time <= timeOf(0)) return colorOf(0);
            for (int i = 1; i < count; i++)
            {
                if (time > timeOf(i)) continue;
                if (m_Mode == GradientMode.Fixed) return colorOf(i);
                float span = timeOf(i) - timeOf(i - 1);
                return Color.Lerp(colorOf(i - 1), colorOf(i), span > 0f ? (time - timeOf(i - 1)) / span : 1f);
            }
            return colorOf(count - 1);
        }
    }
}
