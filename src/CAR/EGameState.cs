/*
 * Game state bit flags; Pause takes the lowest bit, value 1.
 */
namespace CAR
{
    [System.Flags]
    public enum EGameState
    {
        Pause = 1 << 0
    }
}
