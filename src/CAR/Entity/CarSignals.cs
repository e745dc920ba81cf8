/*
 * Car event ids: part removed, fixed, returned, thrown, car departing.
 */
namespace CAR.Entity
{
    public enum CarSignals
    {
        OnCarPartRemoved,
        OnCarPartFixFinished,
        OnCarPartReturned,
        OnCarPartThrown,
        OnCarDepart
    }
}
