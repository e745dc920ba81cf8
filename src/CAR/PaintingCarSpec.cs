/*
 * Runs the painting task of a parked car. Each configured zone has its own trigger, and a
 * character whose current state is a paint gun paints a zone on entering it; the first zone it
 * reaches links the gun to the car. A painted zone gets the colour mask and the gun's colour on
 * its own renderers, or on the car body when it has none. The wrong-colour flag builds up over
 * zones. When the painted count reaches the zone count, the spec is done and reports to the car.
 */
using System;
using CAR.CharacterStates;
using UnityEngine;

namespace CAR
{
    public class PaintingCarSpec : CarSpec
    {
        [SerializeField]
        private CarData.EPaintType _colorPaintToAvoid;

        /// <summary>
        /// These are structs in an array, so fields are written through _paintingZone[i] to change
        /// the stored element rather than a copy.
        /// </summary>
        [SerializeField]
        private PaintingCarSpec.SPaintingZone[] _paintingZone;

        [Space]
        [SerializeField]
        private Texture _colorMask;

        /// <summary>
        /// Shader property name that receives _colorMask on each painted renderer.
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
        /// Each zone adds one at most, because a zone already painted returns before the increment.
        /// </summary>
        private int _nbPaintedPart;

        public bool IsFullPainted { get; private set; }

        public bool IsWrongColor { get; private set; }

        public PaintingCarSpec() { }

        public override void Init(Car car)
        {
            base.Init(car);

            // Ids follow array order, from 0 to Length - 1.
            for (int i = 0; i < _paintingZone.Length; i++)
            {
                _paintingZone[i].Id = i;
                _paintingZone[i].Trigger.OnTriggerEnterEvent += OnPaintingZoneEnter;
            }

            // Resets the car's mask to the clean colour before any zone is painted.
            Car.ClearMaskController(_defaultMaskController, _cleanColor);
        }

        protected override void OnCarParked(Lane lane)
        {
            _isUsed = true;
            Car.DisplayBubbleRequest(Car.Data.PaintingRequested);
        }

        protected override void OnCarExit()
        {
            _isUsed = false;
            Car.HideBubble();
        }

        /// <summary>
        /// A character holding the paint gun links to the car and paints each zone it reaches in
        /// the gun's colour; the car is done once every zone is painted.
        /// </summary>
        private void OnPaintingZoneEnter(Collider collider, TriggerEvent triggerEvent)
        {
            if (!_isUsed || _isDone || !(triggerEvent.CharacterController?.CurrentState is PaintGunState paintGunState))
                return;

            // Every zone shares this handler, so the entered zone is found by matching its trigger
            // reference.
            int index = Array.FindIndex(_paintingZone, zone => zone.Trigger == triggerEvent);
            if (_paintingZone[index].IsPainted)
                return;

            if (!paintGunState.IsLinkedToCar)
                paintGunState.LinkCar(Car);

            _paintingZone[index].IsPainted = true;
            _nbPaintedPart++;
            // The flag is OR-assigned, so one wrong-coloured zone keeps it set even when later
            // zones match the request.
            IsWrongColor |= paintGunState.Color != Car.Data.PaintingRequested;

            // A zone with no renderers of its own paints the whole car body.
            MeshRenderer[] meshRenderers = _paintingZone[index].OptionalMeshRenderers.Length > 0
                ? _paintingZone[index].OptionalMeshRenderers
                : new[] { Car.BodyMeshRenderer };
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.material.SetTexture(_colorMaskName, _colorMask);
                meshRenderer.material.SetColor(_colorPainterName, GetColor(paintGunState.Color));
            }

            // Example: with 3 zones, the third distinct zone entered brings the count to 3 and
            // completes the car.
            if (_nbPaintedPart < _paintingZone.Length)
                return;

            IsFullPainted = true;
            _isDone = true;
            Car.DataUpdatedByCarSpec(_isDone);
        }

        private Color GetColor(CarData.EPaintType paintType)
        {
            switch (paintType)
            {
                case CarData.EPaintType.Blue: return _blueColor;
                case CarData.EPaintType.Red: return _redColor;
                case CarData.EPaintType.Green: return _greenColor;
                case CarData.EPaintType.Yellow: return _yellowColor;
                // Any paint type other than the four listed maps to the clean colour.
                default: return _cleanColor;
            }
        }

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
