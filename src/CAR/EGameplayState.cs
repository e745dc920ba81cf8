/*
 * Gameplay phases; Ongoing is the only one defined.
 */
namespace CAR
{
    public enum EGameplayState
    {
        Ongoing
    }
}
