using System;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// Painting customer car. Painting is checked per zone, and one paint type counts as the wrong
    /// color.
    /// </summary>
    public class PaintingCarSpec : CarSpec
    {
        [SerializeField]
        private CarData.EPaintType _colorPaintToAvoid;

        /// <summary>
        /// Each zone carries its own trigger and painted flag; Id tells zones apart.
        /// </summary>
        [SerializeField]
        private PaintingCarSpec.SPaintingZone[] _paintingZone;

        [Space]
        [SerializeField]
        private Texture _colorMask;

        /// <summary>
        /// Shader property name strings, so they must match the material's shader exactly.
        /// </summary>
        [SerializeField]
        private string _colorMaskName;

        [SerializeField]
        [Space]
        private string _colorPainterName;

        [SerializeField]
        private Color _blueColor;

        [SerializeField]
        private Color _redColor;

        [SerializeField]
        private Color _greenColor;

        [SerializeField]
        private Color _yellowColor;

        [SerializeField]
        [Space]
        private Texture _defaultMaskController;

        [SerializeField]
        private Color _cleanColor;

        /// <summary>
        /// Count of painted zones, kept alongside the per-zone IsPainted flags.
        /// </summary>
        private int _nbPaintedPart;

        public bool IsFullPainted { get; private set; }

        public bool IsWrongColor { get; private set; }

        public PaintingCarSpec() { }

        protected override void OnCarParked(Lane lane) { }

        protected override void OnCarExit() { }

        /// <summary>
        /// Serializable so the zone array can be edited in the Inspector.
        /// </summary>
        [Serializable]
        public struct SPaintingZone
        {
            public TriggerEvent Trigger;

            public MeshRenderer[] OptionalMeshRenderers;

            public int Id;

            public bool IsPainted;
        }
    }
}
