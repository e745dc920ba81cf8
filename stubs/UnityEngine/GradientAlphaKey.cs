// Stand-in for Unity's GradientAlphaKey: an alpha at a time in [0, 1].
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
}
