/*
 * Callback that receives each newly created CarSplineController.
 */
namespace CAR
{
    public interface ICarSplineControllersInstantiated
    {
        void OnCarSplineControllerCreated(CarSplineController carSplineController);
    }
}
