/*
 * Singleton RepairManager exposing the handler for the next button's click.
 */
using DalbeNix.Core.DesignPatterns;

namespace CAR.Managers
{
    public class RepairManager : Singleton<RepairManager>
    {
        public void OnNextButtonClick()
        {
        }
    }
}
