/*
 * Runs the refuelling task of a parked car. Parking shows the tank visual and the requested fuel
 * bubble. A character holding a fuel tool bench who enters the tank trigger is linked to the car
 * and starts a held interaction. The fill then ends by one of two paths: the completion callback
 * records the fuel flags, plays effects and marks the spec done, or, for the player only, a fail
 * event just unlinks the hose. Both paths clear _currentCharacter, and Init must run first so the
 * trigger is subscribed.
 */
using UnityEngine;

namespace CAR
{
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

        [SerializeField]
        private ParticleSystem[] _goodSmokeFXs;

        [SerializeField]
        private ParticleSystem[] _badSmokeFXs;

        /// <summary>
        /// The one character filling right now; while it is set, every other character entering the
        /// trigger is ignored.
        /// </summary>
        private CharacterController _currentCharacter;

        public bool IsFuelEmpty { get; private set; }

        public bool IsWrongFuel { get; private set; }

        public bool IsPerfectFillingUp { get; private set; }

        public FuelCarSpec() { }

        public override void Init(Car car)
        {
            base.Init(car);

            // Only a completed fill (isFilled true) clears this flag.
            IsFuelEmpty = true;
            _trigger.OnTriggerEnterEvent += OnTankTriggerEnter;
        }

        protected override void OnCarParked(Lane lane)
        {
            _isUsed = true;
            _visual.SetActive(true);
            Car.DisplayBubbleRequest(Car.Data.FuelType);
        }

        protected override void OnCarExit()
        {
            _isUsed = false;
            _visual.SetActive(false);
            Car.HideBubble();
        }

        /// <summary>
        /// A character holding a hose links it to the tank and fills it; the hose's fuel type is
        /// checked against the car's request.
        /// </summary>
        private void OnTankTriggerEnter(Collider collider, TriggerEvent triggerEvent)
        {
            CharacterController character = triggerEvent.CharacterController;
            if (!_isUsed || _isDone || _currentCharacter != null || character == null ||
                !(character.CurrentToolBench is Tools.FuelToolBench fuelToolBench))
                return;

            _currentCharacter = character;
            // Decided when the hose is linked, so the end handler judges the fuel type that was
            // actually brought.
            IsWrongFuel = fuelToolBench.FuelType != Car.Data.FuelType;
            character.LinkFuelTank(Car);
            // The player's bar drained (the finger let go) ends the fill without the callback.
            if (character is PlayerController player)
                player.FillingUpFailEvent += OnFillingUpFail;
            character.StartPressedInteraction(true, OnFillingUpEnd);
        }

        /// <summary>
        /// A fill let go: the hose is unlinked and the tank waits for a hose again.
        /// </summary>
        private void OnFillingUpFail()
        {
            ((PlayerController)_currentCharacter).FillingUpFailEvent -= OnFillingUpFail;
            _currentCharacter.FuelState.UnlinkToFuelTank();
            _currentCharacter = null;
        }

        private void OnFillingUpEnd(bool isFilled, bool isTooMuch)
        {
            IsFuelEmpty = !isFilled;
            // Example: filled but too much gives IsFuelEmpty false and IsPerfectFillingUp false;
            // not filled gives IsFuelEmpty true and IsPerfectFillingUp false whatever isTooMuch
            // is.
            IsPerfectFillingUp = isFilled && !isTooMuch;

            if (isTooMuch)
                _fillingToMuchFX.Play();
            if (IsPerfectFillingUp && !IsWrongFuel)
                _shiningFX.Play();
            // One smoke set plays on every end, chosen only by the fuel type and not by the fill
            // result.
            foreach (ParticleSystem smokeFX in IsWrongFuel ? _badSmokeFXs : _goodSmokeFXs)
                smokeFX.Play();

            // Unsubscribing here too means a later fail from this player cannot run against a
            // cleared _currentCharacter.
            if (_currentCharacter is PlayerController player)
                player.FillingUpFailEvent -= OnFillingUpFail;
            _currentCharacter.FuelState.UnlinkToFuelTank();
            _currentCharacter = null;

            // While _isDone stays set, the trigger handler rejects every further hose.
            _isDone = true;
            Car.DataUpdatedByCarSpec(_isDone);
        }
    }
}
