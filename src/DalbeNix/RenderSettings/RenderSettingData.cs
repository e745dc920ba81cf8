/*
 * Stores scene lighting values (skybox, ambient, reflection and fog) in an asset, and Apply copies
 * every one of them into Unity's RenderSettings through the nested Environment group.
 * Environment's private OnValue methods each push one edited value into RenderSettings, only
 * outside play mode, and refresh environment lighting after ambient changes. Its ShowIf predicates
 * report which values matter for the current ambient, reflection and fog modes.
 * CopyFromLightingPanel runs the other way, filling the fields from the current RenderSettings so
 * a scene's setup can be captured and reapplied later.
 */
namespace DalbeNix.RenderSettings
{
    using UnityEngine;

    /// <summary>
    /// Adds an entry under DalbeNix/RenderSettings in the editor's Create menu so instances can be
    /// made as assets.
    /// </summary>
    [CreateAssetMenu(menuName = "DalbeNix/RenderSettings/RenderSettingData")]
    public class RenderSettingData : ScriptableObject
    {
        /// <summary>
        /// The single group Apply forwards to.
        /// </summary>
        [SerializeField]
        private Environment environment;

        public void Apply()
        {
            this.environment.Apply();
        }

        /// <summary>
        /// Base for groups of settings; each subclass writes its own values into RenderSettings in
        /// Apply.
        /// </summary>
        public abstract class RenderSettingDataGroup
        {
            public abstract void Apply();
        }
        
        [System.Serializable]
        public class Environment : RenderSettingDataGroup
        {
            // Subgroup Skybox
            public Material skyboxMaterial;
            
            // Subgroup Ambient
            public UnityEngine.Rendering.AmbientMode ambientMode;
            /// <summary>
            /// Alpha is hidden in the color picker for the three ambient colors.
            /// </summary>
            [ColorUsage(false)]
            public Color ambientSkyColor;
            [ColorUsage(false)]
            public Color ambientEquatorColor;
            [ColorUsage(false)]
            public Color ambientGroundColor;
            public float ambientIntensity;
            
            // Subgroup Reflection
            public UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode;
            public Cubemap customReflection;
            public int defaultReflectionResolution;
            private Sirenix.OdinInspector.ValueDropdownList<int> ValueDropdownDefaultReflectionResolution;

            /// <summary>
            /// Range limits inspector editing to 0 to 1 here and to 0 to 5 bounces below; values
            /// set from code or CopyFromLightingPanel are not clamped.
            /// </summary>
            [Range(0.0f, 1.0f)] public float reflectionIntensity;

            [Range(0, 5)] public int reflectionBounces;
            
            // Subgroup Fog (Fog Parameters)
            public bool fog;
            public Color fogColor;
            public FogMode fogMode;
            public float fogStartDistance;
            public float fogEndDistance;
            public float fogDensity;
            
            #region Skybox
            /// <summary>
            /// Edit-time preview: the skybox material is assigned only when not playing.
            /// </summary>
            private void OnValueSkyboxMaterial() { if(Application.isPlaying == false) RenderSettings.skybox = this.skyboxMaterial; }
            #endregion

            #region Ambient

            private void OnValueAmbientMode()
            {
                if(Application.isPlaying == false) 
                {
                    RenderSettings.ambientMode = this.ambientMode;
                    // Environment lighting is recomputed here only when the mode becomes Trilight;
                    // the color and intensity handlers below recompute on every change.
                    if(this.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight)
                    {
                        DynamicGI.UpdateEnvironment();
                    }
                }
            }

            /// <summary>
            /// The sky color is reported as relevant only in Trilight mode, as are the equator
            /// color, ground color and intensity below.
            /// </summary>
            private bool ShowIfAmbientSkyColor() { return this.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight; }
            
            private void OnValueAmbientSkyColor() 
            { 
                if(Application.isPlaying == false) 
                {                     
                    RenderSettings.ambientSkyColor = this.ambientSkyColor;
                    // Each ambient handler calls UpdateEnvironment after its assignment so
                    // environment lighting is recomputed from the new value.
                    DynamicGI.UpdateEnvironment();
                }
            }

            private bool ShowIfAmbientEquatorColor() { return this.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight; }
            
            private void OnValueAmbientEquatorColor() 
            { 
                if(Application.isPlaying == false) 
                {                     
                    RenderSettings.ambientEquatorColor = this.ambientEquatorColor;
                    DynamicGI.UpdateEnvironment();
                }  
            }

            private bool ShowIfAmbientGroundColor() { return this.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight; }
            
            private void OnValueAmbientGroundColor() 
            { 
                if(Application.isPlaying == false) 
                {                     
                    RenderSettings.ambientGroundColor = this.ambientGroundColor;
                    DynamicGI.UpdateEnvironment();
                }  
            }

            private bool ShowIfAmbientIntensity() { return this.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight; }
            
            private void OnValueAmbientIntensity() 
            { 
                if(Application.isPlaying == false) 
                {                    
                    RenderSettings.ambientIntensity = this.ambientIntensity;
                    DynamicGI.UpdateEnvironment();
                }   
            }
            
            #endregion

            #region Reflection
            private void OnValueDefaultReflectionMode()
            {
                // The mode is assigned only outside play mode, but the UpdateEnvironment call
                // below runs in play mode too.
                if(Application.isPlaying == false) RenderSettings.defaultReflectionMode = this.defaultReflectionMode;

                DynamicGI.UpdateEnvironment();
            }

            /// <summary>
            /// The custom cubemap matters only in Custom mode.
            /// </summary>
            private bool ShowIfCustomReflection() { return this.defaultReflectionMode == UnityEngine.Rendering.DefaultReflectionMode.Custom; }
            
            private void OnValueCustomReflection() 
            { 
                if(Application.isPlaying == false) 
                {
                    RenderSettings.customReflection = this.customReflection;
                }
            }
            
            /// <summary>
            /// Resolution is reported as relevant for both Skybox and Custom reflection modes.
            /// </summary>
            private bool ShowIfDefaultReflectionResolution() 
            {
                return this.defaultReflectionMode == UnityEngine.Rendering.DefaultReflectionMode.Skybox 
                || this.defaultReflectionMode == UnityEngine.Rendering.DefaultReflectionMode.Custom; 
            }
            /// <summary>
            /// Reflection resolution, intensity and bounces get no environment refresh after
            /// assignment, unlike the mode handler above.
            /// </summary>
            private void OnValueDefaultReflectionResolution() { if(Application.isPlaying == false) RenderSettings.defaultReflectionResolution = this.defaultReflectionResolution; }

            private void OnValueReflectionIntensity() { if(Application.isPlaying == false) RenderSettings.reflectionIntensity = this.reflectionIntensity; }
            
            private void OnValueReflectionBounces() { if(Application.isPlaying == false) RenderSettings.reflectionBounces = this.reflectionBounces; }
            #endregion
            
            #region Fog

            /// <summary>
            /// Toggling fog pushes every fog value at once, so settings edited while fog was off
            /// take effect when it is turned on.
            /// </summary>
            private void OnValueFog() 
            { 
                if(Application.isPlaying == false) 
                {
                    RenderSettings.fog = this.fog ;
                    RenderSettings.fogColor = this.fogColor;
                    RenderSettings.fogMode = this.fogMode;
                    RenderSettings.fogStartDistance = this.fogStartDistance;
                    RenderSettings.fogEndDistance = this.fogEndDistance;
                    RenderSettings.fogDensity = this.fogDensity;
                }  
            }

            /// <summary>
            /// Color and mode are shown whenever fog is on, whatever the fog mode.
            /// </summary>
            private bool ShowIfFogColor() { return this.fog; }
            
            private void OnValueFogColor() { if(Application.isPlaying == false) RenderSettings.fogColor = this.fogColor; }

            private bool ShowIfFogMode() { return this.fog; }
            
            private void OnValueFogMode() { if(Application.isPlaying == false) RenderSettings.fogMode = this.fogMode; }

            /// <summary>
            /// With fog on, start distance shows for Linear and Exponential, end distance only for
            /// Linear, and density for Exponential and ExponentialSquared; for example
            /// ExponentialSquared shows density alone among the three, and with fog off every fog
            /// field after the toggle is hidden.
            /// </summary>
            private bool ShowIfFogStartDistance() { return this.fog && (this.fogMode == FogMode.Linear || this.fogMode == FogMode.Exponential); }
            
            private void OnValueFogStartDistance() { if(Application.isPlaying == false) RenderSettings.fogStartDistance = this.fogStartDistance; }

            private bool ShowIfFogEndDistance() { return this.fog && this.fogMode == FogMode.Linear; }

            private void OnValueFogEndDistance() { if(Application.isPlaying == false) RenderSettings.fogEndDistance = this.fogEndDistance; }

            private bool ShowIfFogDensity() { return this.fog && (this.fogMode == FogMode.Exponential || this.fogMode == FogMode.ExponentialSquared); }
            
            private void OnValueFogDensity() { if(Application.isPlaying == false) RenderSettings.fogDensity = this.fogDensity; }
            #endregion

            /// <summary>
            /// Reads the current RenderSettings into every field, the reverse of Apply, so a
            /// following Apply reproduces the same values.
            /// </summary>
            protected void CopyFromLightingPanel()
            {
                this.skyboxMaterial = RenderSettings.skybox;

                this.ambientMode = RenderSettings.ambientMode;
                this.ambientSkyColor = RenderSettings.ambientSkyColor;
                this.ambientEquatorColor = RenderSettings.ambientEquatorColor;
                this.ambientGroundColor = RenderSettings.ambientGroundColor;
                this.ambientIntensity = RenderSettings.ambientIntensity;

                this.defaultReflectionMode = RenderSettings.defaultReflectionMode;
                this.customReflection = RenderSettings.customReflection;
                this.defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
                this.reflectionIntensity = RenderSettings.reflectionIntensity;
                this.reflectionBounces = RenderSettings.reflectionBounces;

                this.fog = RenderSettings.fog;
                this.fogColor = RenderSettings.fogColor;
                this.fogMode = RenderSettings.fogMode;
                this.fogStartDistance = RenderSettings.fogStartDistance;
                this.fogEndDistance = RenderSettings.fogEndDistance;
                this.fogDensity = RenderSettings.fogDensity;
            }

            /// <summary>
            /// Writes every field whatever the modes or fog flag, so values hidden by the ShowIf
            /// predicates are still applied.
            /// </summary>
            public override void Apply()
            {
                // Skybox
                RenderSettings.skybox = this.skyboxMaterial;

                // Ambient
                RenderSettings.ambientMode = this.ambientMode;
                RenderSettings.ambientSkyColor = this.ambientSkyColor;
                RenderSettings.ambientEquatorColor = this.ambientEquatorColor;
                RenderSettings.ambientGroundColor = this.ambientGroundColor;
                RenderSettings.ambientIntensity = this.ambientIntensity;

                // Reflection
                RenderSettings.defaultReflectionMode = this.defaultReflectionMode;
                RenderSettings.customReflection = this.customReflection;
                RenderSettings.defaultReflectionResolution = this.defaultReflectionResolution;
                RenderSettings.reflectionIntensity = this.reflectionIntensity;
                RenderSettings.reflectionBounces = this.reflectionBounces;
                
                // Fog
                RenderSettings.fog = this.fog ;
                RenderSettings.fogColor = this.fogColor;
                RenderSettings.fogMode = this.fogMode;
                RenderSettings.fogStartDistance = this.fogStartDistance;
                RenderSettings.fogEndDistance = this.fogEndDistance;
                RenderSettings.fogDensity = this.fogDensity;

                Debug.Log("应用渲染设置");
            }

            /// <summary>
            /// A new group starts with fog on in Exponential mode with density 0.005 and a pale
            /// lavender grey color, about (0.88, 0.87, 0.91) from 225/255, 221/255 and 232/255,
            /// with alpha 1. All other fields keep their type defaults, such as a null skybox and
            /// zero ambient intensity.
            /// </summary>
            public Environment() 
            {
                this.fog = true;
                this.fogColor = new Color(225f/255f, 221/255f, 232/255f);
                this.fogMode = FogMode.Exponential;
                this.fogDensity = 0.005f;
            }
        }
    }
}
