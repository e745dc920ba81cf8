using UnityEngine;
using CAR.Tools;

namespace CAR
{
    public class FuelStation : Station
    {
        private const string FIRST_TIME = "TutoFirstTime";
        
        [SerializeField] private FuelToolBench _firstTimeFuelToolBench;

        public bool IsFirstTime
        {
            // A missing key defaults to 1, so a new install counts as first time.
            get { return PlayerPrefs.GetInt(FIRST_TIME, 1) == 1; }
            private set { PlayerPrefs.SetInt(FIRST_TIME, value ? 1 : 0); }
        }

        public override bool CheckCar(Car car)
        {
            if (IsFirstTime)
            {
                // Cleared before the swap, so the special bench is used for one car only.
                IsFirstTime = false;
                
                _toolBench = _firstTimeFuelToolBench;
            }
            
            return base.CheckCar(car);
        }
        
        protected override void DisplayReaction(Car car)
        {
            // Cases are tried in order, so a car matching Win never reaches the weaker outcomes.
            switch (true)
            {
                case true when
                    car.Order.Tool0.IsChecked &&
                    car.Order.Tool1.IsChecked &&
                    car.Order.Tool2.IsChecked &&
                    car.Order.Tool3.IsFinished:

                    _reactionParent.Win();

                    return;

                case true when
                    (car.Order.Tool0.IsChecked || car.Order.Tool3.IsFinished) &&
                    car.Order.Tool1.IsChecked &&
                    car.Order.Tool2.IsChecked:

                    _reactionParent.SemiWin();

                    return;

                // Reached only when Tool1 is checked and Tool2 is not, since the earlier case took
                // Tool2 checked.
                case true when
                    (car.Order.Tool0.IsChecked || car.Order.Tool3.IsFinished) &&
                    (car.Order.Tool1.IsChecked && car.Order.Tool2.IsNotChecked):

                    _reactionParent.SemiLose();

                    return;

                default:

                    _reactionParent.Lose();

                    return;
            }
        }
        
        protected override void OnCarParked(Car car)
        {
            // Slots are reshuffled before the base parking logic runs.
            _toolSlotHolders.Shuffle();

            base.OnCarParked(car);
        }
    }
}
