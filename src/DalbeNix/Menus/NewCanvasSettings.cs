using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace DalbeNix.Menus
{
    [CreateAssetMenu(fileName = "CanvasSettings", menuName = "CanvasManager/New Settings", order = 1)]
    public class NewCanvasSettings : ScriptableObject
    {
        public static string DefaultSettingsPath;
        [SerializeField] private RenderMode renderMode;
        [SerializeField] private CanvasScaler.ScaleMode scaleMode;
        [SerializeField] private float scaleFactor;
        [SerializeField] private Vector2 referenceResolution;
        [SerializeField] private CanvasScaler.ScreenMatchMode screenMatchMode;
        [SerializeField] private float matchWidthOrHeight;
        [SerializeField] private CanvasScaler.Unit physicalUnit;
        [SerializeField] private float fallbackScreenDPI;
        [SerializeField] private float defaultSpriteDPI;
        [SerializeField] private float referencePixelsPerUnit;

        public RenderMode RenderMode => renderMode;
        public CanvasScaler.ScaleMode ScaleMode => scaleMode;
        public float ScaleFactor => scaleFactor;
        public Vector2 ReferenceResolution => referenceResolution;
        public CanvasScaler.ScreenMatchMode ScreenMatchMode => screenMatchMode;
        public float MatchWidthOrHeight => matchWidthOrHeight;
        public CanvasScaler.Unit PhysicalUnit => physicalUnit;
        public float FallbackScreenDPI => fallbackScreenDPI;
        public float DefaultSpriteDPI => defaultSpriteDPI;
        public float ReferencePixelsPerUnit => referencePixelsPerUnit;

    }
}
