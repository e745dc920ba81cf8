/*
 * Accepts a car at the station once its fuel job or painting job is done, and shows a bubble
 * reaction based on the outcome. A flag kept in PlayerPrefs swaps in a separate tool bench on the
 * first CheckCar ever made, across sessions. Parking reorders the tool slot holders before the
 * base station logic runs.
 */
using UnityEngine;
using CAR.Tools;

namespace CAR
{
    public class FuelStation : Station
    {
        /// <summary>
        /// A PlayerPrefs key where an absent key reads as 1, so a fresh install counts as the first
        /// time.
        /// </summary>
        private const string FIRST_TIME = "TutoFirstTime";
        
        [SerializeField] private FuelToolBench _firstTimeFuelToolBench;
        [SerializeField] private FuelToolBench _toolBench;
        [SerializeField] private Transform[] _toolSlotHolders;

        public bool IsFirstTime
        {
            get { return PlayerPrefs.GetInt(FIRST_TIME, 1) == 1; }
            private set { PlayerPrefs.SetInt(FIRST_TIME, value ? 1 : 0); }
        }

        public override bool CheckCar(Car car)
        {
            if (IsFirstTime)
            {
                // The flag is cleared at once, so later checks, in this session or later ones,
                // skip this swap.
                IsFirstTime = false;
                
                _toolBench = _firstTimeFuelToolBench;
            }
            
            // A property pattern is false for a null spec, so a car lacking both specs fails the
            // check.
            return car.TryGetCarSpec<FuelCarSpec>() is { IsDone: true } ||
                   car.TryGetCarSpec<PaintingCarSpec>() is { IsDone: true };
        }
        
        protected override void DisplayReaction(Car car)
        {
            FuelCarSpec spec = car.TryGetCarSpec<FuelCarSpec>();
            // A painting car is happy with its colour and angry with any other.
            if (spec == null)
            {
                car.DisplayBubbleReaction(car.TryGetCarSpec<PaintingCarSpec>().IsWrongColor
                    ? Car.BubbleFeedback.Angry
                    : Car.BubbleFeedback.Happy);
                return;
            }

            // Cases are tried in order: right fuel with a perfect fill gives Happy, right fuel
            // with a tank that is not empty gives Ok, any remaining right-fuel case gives Waiting,
            // and wrong fuel falls through to Angry.
            switch (true)
            {
                case true when
                    !spec.IsWrongFuel &&
                    spec.IsPerfectFillingUp:

                    car.DisplayBubbleReaction(Car.BubbleFeedback.Happy);

                    return;

                case true when
                    !spec.IsWrongFuel &&
                    !spec.IsFuelEmpty:

                    car.DisplayBubbleReaction(Car.BubbleFeedback.Ok);

                    return;

                // Reached only when the right fuel was put but the tank is not full.
                case true when
                    !spec.IsWrongFuel:

                    car.DisplayBubbleReaction(Car.BubbleFeedback.Waiting);

                    return;

                default:

                    car.DisplayBubbleReaction(Car.BubbleFeedback.Angry);

                    return;
            }
        }
        
        protected override void OnCarParked(Car car)
        {
            _toolSlotHolders.Shuffle();

            base.OnCarParked(car);
        }
    }
}
