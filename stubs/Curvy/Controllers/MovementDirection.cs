// Stand-in for Curvy's MovementDirection: the way a controller runs along its spline.
namespace FluffyUnderware.Curvy.Controllers
{
    public enum MovementDirection { Forward, Backward }
}
