using System;
using DalbeNix.Core.DesignPatterns;

namespace CAR.Managers
{
    public class RepairManager : Singleton<RepairManager>
    {
        public event Action NextButtonClickEvent;

        public void OnNextButtonClick()
        {
            NextButtonClickEvent?.Invoke();
        }
    }
}
