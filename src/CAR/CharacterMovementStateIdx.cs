/*
 * Indexes for a character's movement states: idling or driving.
 */
namespace CAR
{
    public enum CharacterMovementStateIdx
    {
        Idling,
        Driving
    }
}
