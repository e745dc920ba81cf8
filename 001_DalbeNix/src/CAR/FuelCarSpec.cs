using UnityEngine;

namespace CAR
{
    /// <summary>
    /// Fuel customer car. Scene references and effects are assigned in the Inspector; the three
    /// flags can only be set from inside this class.
    /// </summary>
    public class FuelCarSpec : CarSpec
    {
        [SerializeField]
        private GameObject _visual;

        [SerializeField]
        private TriggerEvent _trigger;

        [Space]
        [SerializeField]
        private ParticleSystem _fillingToMuchFX;

        [SerializeField]
        private ParticleSystem _shiningFX;

        /// <summary>
        /// Arrays may hold several systems so good and bad smoke can play from more than one point
        /// at once.
        /// </summary>
        [SerializeField]
        private ParticleSystem[] _goodSmokeFXs;

        [SerializeField]
        private ParticleSystem[] _badSmokeFXs;

        private CharacterController _currentCharacter;

        public bool IsFuelEmpty { get; private set; }

        public bool IsWrongFuel { get; private set; }

        public bool IsPerfectFillingUp { get; private set; }

        public FuelCarSpec() { }

        protected override void OnCarParked(Lane lane) { }

        protected override void OnCarExit() { }
    }
}
