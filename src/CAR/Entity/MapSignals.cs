/*
 * Map event ids; the only one is the car-updated event.
 */
namespace CAR.Entity
{
    public enum MapSignals
    {
        OnCarUpdated
    }
}
