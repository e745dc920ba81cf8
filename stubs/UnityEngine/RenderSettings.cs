// Stand-in for Unity's RenderSettings: the scene's environment lighting, kept as plain values (nothing is rendered).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static partial class RenderSettings
    {
        /// <summary>
        /// Every value starts at its type's default (null, zero, false, a zero Color), unlike
        /// Unity, where the scene supplies them.
        /// </summary>
        public static Material skybox { get; set; }

        public static AmbientMode ambientMode { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }

        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Cubemap customReflection { get; set; }
        public static int defaultReflectionResolution { get; set; }
        public static float reflectionIntensity { get; set; }
        public static int reflectionBounces { get; set; }

        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static float fogDensity { get; set; }
    }
}
