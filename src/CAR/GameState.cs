/*
 * Top-level game states; InGame is the only one defined.
 */
namespace CAR
{
    public enum GameState
    {
        InGame
    }
}
